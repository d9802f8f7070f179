/*
 * Dresses a Spine model by pointing skin slots at image paths through _spineSkinHandler.
 * InitModelSkin takes the hair style and cloth index from GameManager. InitHome uses fixed long
 * hair, color 0, with cloth 0. For hair, a style index above zero selects the paired gd_hair
 * images. Otherwise each hair part's path is built from its type, length and color, read from
 * GameManager. SetClothByIndex swaps all fourteen outfit slots to the same numbered image and
 * writes the index back to GameManager.
 */
using UnityEngine;

public class ModelClothHandler : MonoBehaviour {

	//---------------------hair-----------------
	public SpineSkinHandler _spineSkinHandler;

	//----------------cloth-------------
	int _lastClothIndex = -1;

	public void InitModelSkin()
	{
		SetHair();
		SetClothByIndex(GameManager.Instance.ClothIndex);
	}
	
	public void InitHome()
	{
		_spineSkinHandler.UpdateSlotImage("xj3_hair_b", "ok/hair_b/ok", "Model/Fragment/hair_b/long/0.png");
		_spineSkinHandler.UpdateSlotImage("xj3_hair_l", "ok/hair_l/ok", "Model/Fragment/hair_l/long/0.png");
		_spineSkinHandler.UpdateSlotImage("xj3_hair_r", "ok/hair_r/ok", "Model/Fragment/hair_r/long/0.png");

		SetClothByIndex(0);
	}

	//-----hair-----
	void SetHair()
	{
        int hairStyleIndex = GameManager.Instance.HairStyleIndex;
		// A style index of zero or below falls back to the per-part hair built from GameManager
		// settings.
		if (hairStyleIndex > 0)
		{
			SetStyleHair(hairStyleIndex);
		} else
		{
			SetDefaultHair();
		}
	}
	
	//hair style
	void SetStyleHair(int index)
	{
        string hairStylePath = string.Format("Model/Fragment/gd_hair/{0}.png", index);
        string hairStyle0Path = string.Format("Model/Fragment/gd_hair_0/{0}.png", index);
		_spineSkinHandler.UpdateSlotImage("ok/gd_hair/ok", "ok/gd_hair/ok", hairStylePath);
		_spineSkinHandler.UpdateSlotImage("ok/gd_hair_0/ok", "ok/gd_hair_0/ok", hairStyle0Path);
	}
	
	//hair default
	void SetDefaultHair()
	{
		_spineSkinHandler.UpdateSlotImage("xj3_hair_b", "ok/hair_b/ok", GetHairPath(GameManager.HAIR_TYPE.BACK));
		_spineSkinHandler.UpdateSlotImage("xj3_hair_l", "ok/hair_l/ok", GetHairPath(GameManager.HAIR_TYPE.LEFT));
		_spineSkinHandler.UpdateSlotImage("xj3_hair_r", "ok/hair_r/ok", GetHairPath(GameManager.HAIR_TYPE.RIGHT));
	}

	string GetHairPath(GameManager.HAIR_TYPE hairType)
	{
		string hairTypeString = GetHairTypeString(hairType);
		GameManager.HAIR_LENGTH hairLength = GameManager.Instance.GetHairLength(hairType);
		string hairLengthString = GetHairLengthString(hairLength);
		int hairColorIndex = GameManager.Instance.GetHairColor(hairType);
		// Example: LEFT with MIDDLE length and color 2 gives "Model/Fragment/hair_l/middle/2.png".
		string path = string.Format("Model/Fragment/{0}/{1}/{2}.png", hairTypeString, hairLengthString, hairColorIndex);
		return path;
	}

	string GetHairTypeString(GameManager.HAIR_TYPE hairType)
	{
		if (hairType == GameManager.HAIR_TYPE.RIGHT)
		{
			return "hair_r";
		} else if (hairType == GameManager.HAIR_TYPE.LEFT)
		{
			return "hair_l";
		}
		// Any type other than RIGHT or LEFT maps to the back hair folder.
		return "hair_b";
	}

	string GetHairLengthString(GameManager.HAIR_LENGTH hairLength)
	{
		if (hairLength == GameManager.HAIR_LENGTH.SHORT)
		{
			return "short";
		} else if (hairLength == GameManager.HAIR_LENGTH.MIDDLE)
		{
			return "middle";
		}
		// Any length other than SHORT or MIDDLE maps to "long".
		return "long";
	}

	#region cloth
	public void SetClothByIndex(int index)
	{
		// Repeating the current index is a no-op; it skips both the slot updates and the
		// write-back to GameManager.
		if (_lastClothIndex == index)
		{
			return;
		}
        
        // The write-back means InitHome's call with 0 also resets the saved cloth index to 0.
        GameManager.Instance.ClothIndex = index;
        _lastClothIndex = index;

		// Every slot below takes the same numbered image, e.g. index 3 loads
		// "Model/Fragment/bottoms/3.png" and "Model/Fragment/shoe_r/3.png".
		_spineSkinHandler.UpdateSlotImage("ok/bottoms", "ok/bottoms/ok", string.Format("Model/Fragment/bottoms/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/bottoms_l_1", "ok/bottoms_l_1/ok", string.Format("Model/Fragment/bottoms_l_1/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/bottoms_l_2", "ok/bottoms_l_2/ok", string.Format("Model/Fragment/bottoms_l_2/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/bottoms_r_1", "ok/bottoms_r_1/ok", string.Format("Model/Fragment/bottoms_r_1/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/bottoms_r_2", "ok/bottoms_r_2/ok", string.Format("Model/Fragment/bottoms_r_2/{0}.png", index));

		_spineSkinHandler.UpdateSlotImage("ok/dress", "ok/dress/ok", string.Format("Model/Fragment/dress/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/dress_arml_1/ok", "ok/dress_arml_1/ok", string.Format("Model/Fragment/dress_arml_1/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/dress_arml_2/ok", "ok/dress_arml_2/ok", string.Format("Model/Fragment/dress_arml_2/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/dress_armr_1/ok", "ok/dress_armr_1/ok", string.Format("Model/Fragment/dress_armr_1/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/dress_armr_2/ok", "ok/dress_armr_2/ok", string.Format("Model/Fragment/dress_armr_2/{0}.png", index));

		_spineSkinHandler.UpdateSlotImage("ok/earrings", "ok/earrings/ok", string.Format("Model/Fragment/earrings/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/necklace", "ok/necklace/ok", string.Format("Model/Fragment/necklace/{0}.png", index));

		_spineSkinHandler.UpdateSlotImage("ok/shoe_l", "ok/shoe_l/ok", string.Format("Model/Fragment/shoe_l/{0}.png", index));
		_spineSkinHandler.UpdateSlotImage("ok/shoe_r", "ok/shoe_r/ok", string.Format("Model/Fragment/shoe_r/{0}.png", index));
	}
	#endregion
}
