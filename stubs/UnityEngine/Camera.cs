// Stand-ins for Unity's Camera, Screen and RectTransformUtility. The screen is 768 x 1024 pixels; the
// main camera is orthographic, 100 pixels to a unit, centred on the screen, and made when first asked
// for in a scene.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 768; } }

        public static int height { get { return 1024; } }
    }

    public sealed class Camera : Behaviour
    {
        const float PixelsPerUnit = 100f;
        static Camera _main;

        public static Camera main
        {
            get
            {
                if (!_main)
                {
                    _main = new GameObject("Main Camera").AddComponent<Camera>();
                    _main.transform.localPosition = new Vector3(0f, 0f, -10f);
                }
                return _main;
            }
        }

        /// <summary>A screen point to the world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - Screen.width / 2f) / PixelsPerUnit,
                eye.y + (position.y - Screen.height / 2f) / PixelsPerUnit, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) * PixelsPerUnit + Screen.width / 2f,
                (position.y - eye.y) * PixelsPerUnit + Screen.height / 2f, position.z - eye.z);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = ScreenToLocal(rect, screenPoint, cam);
            return true;
        }

        /// <summary>The screen point in the transform's own space, through cam or else the main camera.</summary>
        internal static Vector3 ScreenToLocal(Transform transform, Vector3 screenPoint, Camera cam)
        {
            return transform.InverseTransformPoint((cam ? cam : Camera.main).ScreenToWorldPoint(screenPoint));
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
