/*
 * One backlog entry: its type, text, and optional speaker name, sound file and actual character
 * name, all of which default to empty strings.
 */
using UnityEngine;

public class VNBackLogData 
{
    /// <summary>
    /// Values run 0 to 3 in order.
    /// </summary>
    public enum Type
    {
        Speech = 0,
        Question,
        Narration,
        ChangeChapter,
    }

    public string name;
    public string text;
    public Type type;
    public string soundFile;
    public string ActualCharName;

    public VNBackLogData(Type p_type, string Text, string Name = "", string p_soundFile = "", string p_ActualCharName = "")
    {
        name = Name;
        text = Text;
        type = p_type;
        soundFile = p_soundFile;
        ActualCharName = p_ActualCharName;
    }
}
