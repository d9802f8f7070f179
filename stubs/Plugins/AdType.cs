// Stand-in for the native plug-in's ad kinds.
public enum AdType
{
    Interstitial
}
