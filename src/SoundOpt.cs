/// <summary>
/// How a sound is played; values combine, e.g. Loop | FadeOut.
/// </summary>
[System.Flags]
public enum SoundOpt
{
    None = 0,
    Loop = 1 << 0,
    FadeOut = 1 << 1,
}
