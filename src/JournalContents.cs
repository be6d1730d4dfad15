/// <summary>
/// Kinds of journal content: plain text or a timeline header.
/// </summary>
public enum JournalContents
{
    Text, TimelineHeader
}
