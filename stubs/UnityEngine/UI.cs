// Stand-ins for the UGUI components the scripts use (UnityEngine.UI) and Canvas. Nothing is drawn;
// the values are kept.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        /// <summary>Whether a touch can hit it; nothing casts touches here, so it is only kept.</summary>
        public bool raycastTarget { get; set; } = true;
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
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}
