namespace ObriTro
{
    /// <summary>
    /// The game server's status codes; an error body's numeric code is cast straight to this enum.
    /// SUCCESS, written on every valid response, is the same value as OK, which IsSuccess tests.
    /// </summary>
    public enum StatusCode
    {
        UNKNOWN = -1,
        OK = 0,
        SUCCESS = OK,
        UNAUTHORIZED = 401,
        Forbidden = 403,
        WRONG_REFRESH_TOKEN = 1001,
        INVALID_RECEIPT = 1002,
        PLAYING_FROM_OTHER_DEVICE = 1003,
        SOCIAL_ALREADY_BOUND = 1004,
        FORCE_UPDATE = 1005,
        GAME_STATE_RESET = 1006,
    }
}
