//---------------
// Enumerations
//---------------

public enum JournalSections
{
    /// <summary>
    /// TotalSections comes after the real sections, so its value, 3, is their count.
    /// </summary>
    Timeline, EMansion, Profiles, TotalSections
}
