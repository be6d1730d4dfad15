/// <summary>
/// Remembers the music and the looping sound the script asked for while skip mode keeps them
/// silent, so leaving skip mode can start them again. A null BGM means the music was stopped.
/// </summary>
public class VNSkipModeCache
{
    private VNItem m_bgm;
    private VNItem m_loopingSound;

    public VNItem getBGM()
    {
        return m_bgm;
    }

    public void changeBGM(VNItem bgm)
    {
        m_bgm = bgm;
    }

    public VNItem getLoopingSound()
    {
        return m_loopingSound;
    }

    public void addLoopingSound(VNItem loopingSound)
    {
        m_loopingSound = loopingSound;
    }

    public void removeLoopingSound()
    {
        m_loopingSound = null;
    }
}
