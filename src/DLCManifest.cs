/*
 * Data shapes for the deserialized DLC manifest: a version plus packages, each with a link, paths,
 * checksums, a version and a chapter.
 */
using System;

// Used to deserialize the DLC manifest
public class DLCManifest
{
    public string version;
    public DLCItem[] packages;
}

[Serializable]
public class DLCItem
{
    public string package_id;
    public string downloadlink;
    public string name;
    public string extractPath;
    public string zipChecksum;
    public string fileChecksum;
    public string version;
    public int chapter;
}
