/// <summary>
/// The network a social account is mapped from; sent to the server as its number.
/// </summary>
public enum TYPE_SOCIAL
{
    FACEBOOK,
}
