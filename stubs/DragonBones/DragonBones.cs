// Stand-in for the DragonBones runtime: two scripts import the namespace and use nothing from it, so
// it holds one empty internal type to exist.
namespace DragonBones
{
    internal static class Unused { }
}
