// Stand-ins for the two engine namespaces that scripts import: UnityEngine.Rendering's BlendMode (with
// the engine's values) and UnityEngine.SocialPlatforms, of which nothing is used.
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class Unused { }
}
