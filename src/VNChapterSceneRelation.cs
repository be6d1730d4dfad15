/// <summary>
/// Which chapter a scene (stage) number belongs to. Scenes are numbered by chapter: 1 to 19 are
/// chapter 1, 20 to 29 chapter 2 and so on, and everything from 70 on, the credits and the end
/// included, chapter 7. Voice files carry the scene number too: CH71S10 is scene 71, chapter 7.
/// </summary>
public static class VNChapterSceneRelation
{
    private static readonly int[] s_firstSceneOfChapter = { 1, 20, 30, 40, 50, 60, 70 };

    public static int GetChapterForScene(int scene)
    {
        int chapter = 1;
        for (int i = 0; i < s_firstSceneOfChapter.Length; i++)
        {
            if (scene >= s_firstSceneOfChapter[i])
            {
                chapter = i + 1;
            }
        }
        return chapter;
    }

    /// <summary>
    /// "Chapter" plus the number, e.g. "Chapter7"; the voice bundle is that name plus "vf".
    /// </summary>
    public static string GetChapterNameForScene(int scene)
    {
        return "Chapter" + GetChapterForScene(scene);
    }
}
