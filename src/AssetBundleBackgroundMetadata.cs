using System.Collections.Generic;

/// <summary>
/// Which numbered "bgchapter" bundle holds each background, by asset name.
/// </summary>
public static class AssetBundleBackgroundMetadata
{
    public static Dictionary<string, string> data = new Dictionary<string, string>()
    {
        { "MansionHall", "1" },
        { "MansionGarden", "2" },
    };
}
