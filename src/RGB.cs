/// <summary>
/// A colour as three 0-255 channels.
/// </summary>
public struct RGB
{
    public int R;
    public int G;
    public int B;
}
