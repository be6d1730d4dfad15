/// <summary>
/// Direction for stepping through journal entries: previous or next.
/// </summary>
public enum JournalSequence
{
    Previous, Next
}
