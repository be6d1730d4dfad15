/// <summary>
/// Side of the open journal: left or right.
/// </summary>
public enum JournalSides
{
    Left, Right
}
