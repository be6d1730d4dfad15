/// <summary>
/// Volume settings kept as "VolumeName_" + name: one per voiced character, named as the character
/// keys of the script, then the other voices (default 0.7) and the master volume. Max is the count.
/// </summary>
public enum VolumeName
{
    Isabella,
    Hannah,
    Zachary,
    Marianne,
    Rebecca,
    Ashton,
    Luke,
    Voice,
    Master,
    Max,
}
