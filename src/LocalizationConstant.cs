// For string constants used for localization.
public sealed class LocalizationConstant
{
    /// <summary>
    /// Holds a localization key, not display text.
    /// </summary>
    public static readonly string START_TEXT = "ENTER_TEXT";
}
