/*
 * Builds hair sprite asset URLs from the hair choices saved in GameManager, and writes new choices
 * back to it. InitPreloadItem either shows the single style sprite and hides every separate hair
 * piece, or fills in each piece's URL from its type, length and colour. A piece's type comes from
 * its GameObject name and its length from a child's name. The string helpers below map both, and
 * the Save methods reuse them to turn UI strings into enum values.
 */
using UnityEngine;

public class HairHandler : MonoBehaviour
{
    /// <summary>
    /// Hair pieces; each one needs a child named after its stored length (Short, Middle or Long).
    /// </summary>
    public ResPreloadKit[] _arrayHairDesignPreloadItem;
    public ResPreloadKit _hairStylePreloadItem;

    public void InitPreloadItem()
    {
        bool bHasStyleHair = false;
        int hairStyleIndex = GameManager.Instance.HairStyleIndex;
        // An index of 0 or less means no style; otherwise the style URL is a format template whose
        // {0} becomes the index.
        if (hairStyleIndex > 0)
        {
            bHasStyleHair = true;
            _hairStylePreloadItem._asset.url = string.Format(_hairStylePreloadItem._asset.url, hairStyleIndex);
            _hairStylePreloadItem.GetComponent<SpriteRenderer>().enabled = true;
        }

        for(int i = 0; i < _arrayHairDesignPreloadItem.Length; i++)
        {
            ResPreloadKit hairDesignKit = _arrayHairDesignPreloadItem[i];
            if (bHasStyleHair)
            {
                hairDesignKit.GetComponent<SpriteRenderer>().enabled = false;
            } else
            {
                string hairName = hairDesignKit.gameObject.name;
                GameManager.HAIR_TYPE hairType = GetHairType(hairName);
                GameManager.HAIR_LENGTH hairLength = GameManager.Instance.GetHairLength(hairType);
                string hairLengthName = GetHairLengthString(hairLength);
                // Shifts the piece by its length child's local offset, e.g. a Long child at
                // (0,-0.5) lowers the piece by 0.5; += means each further call shifts it again.
                hairDesignKit.transform.localPosition += hairDesignKit.transform.Find(hairLengthName).transform.localPosition;
                int hairColorIndex = GameManager.Instance.GetHairColor(hairType);
                // The URL template takes {0} piece name, {1} length name and {2} colour index.
                hairDesignKit._asset.url = string.Format(hairDesignKit._asset.url, hairName, hairLengthName, hairColorIndex);
            }
        }
    }

    public void Reset()
    {
        GameManager.Instance.ResetHairData();
    }

    public void Save()
    {
        GameManager.Instance.SaveHairData();
    }

    GameManager.HAIR_TYPE GetHairType(string hairTypeName)
    {
        if (hairTypeName == "Back")
            return GameManager.HAIR_TYPE.BACK;
        if (hairTypeName == "Left")
            return GameManager.HAIR_TYPE.LEFT;
        if (hairTypeName == "Right")
            return GameManager.HAIR_TYPE.RIGHT;
        // Any name other than the three falls back to STYLE.
        return GameManager.HAIR_TYPE.STYLE;
    }

    GameManager.HAIR_LENGTH GetHairLength(string hairLengthName)
    {
        if (hairLengthName == "Short")
            return GameManager.HAIR_LENGTH.SHORT;
        if (hairLengthName == "Middle")
            return GameManager.HAIR_LENGTH.MIDDLE;
        // Anything other than Short or Middle counts as LONG.
        return GameManager.HAIR_LENGTH.LONG;
    }

    string GetHairLengthString(GameManager.HAIR_LENGTH hairLength)
    {
        if (hairLength == GameManager.HAIR_LENGTH.SHORT)
            return "Short";
        if (hairLength == GameManager.HAIR_LENGTH.MIDDLE)
            return "Middle";
        return "Long";
    }

    public void SaveLength(string hairTypeName, string hairLengthName)
    {
        // Keeps the stored colour so only the length changes.
        GameManager.HAIR_TYPE hairType = GetHairType(hairTypeName);
        GameManager.HAIR_LENGTH hairLength = GetHairLength(hairLengthName);
        int colorIndex = GameManager.Instance.GetHairColor(hairType);
        GameManager.Instance.SetHair(hairType, hairLength, colorIndex);
    }

    public void SaveColor(string hairTypeName, int color)
    {
        GameManager.HAIR_TYPE hairType = GetHairType(hairTypeName);
        // Keeps the stored length so only the colour changes.
        GameManager.HAIR_LENGTH hairLength = GameManager.Instance.GetHairLength(hairType);
        GameManager.Instance.SetHair(hairType, hairLength, color);
    }

    public void SaveStyle(int index)
    {
        // A value above 0 makes the next InitPreloadItem use the style sprite instead of the
        // pieces.
        GameManager.Instance.HairStyleIndex = index;
    }
}
