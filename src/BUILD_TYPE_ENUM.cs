/// <summary>
/// Bit flags for build variants; combine with bitwise OR, NONE being zero.
/// </summary>
[System.Flags]
public enum BUILD_TYPE_ENUM
{
    NONE = 0,
    DEMO = 1 << 0,
    STEAM = 1 << 1,
    DRM_FREE = 1 << 2,
    MOBILE = 1 << 3,
    EXCLUSIVE = 1 << 4
}
