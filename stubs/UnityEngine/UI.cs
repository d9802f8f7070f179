// Stand-ins for the UGUI components the scripts use (UnityEngine.UI) and Canvas. Nothing is drawn;
// the values are kept.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sizes the rect to the sprite's texture, in pixels.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && sprite.texture != null) rectTransform.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(768f, 1024f);
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}
