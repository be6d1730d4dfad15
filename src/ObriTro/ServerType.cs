namespace ObriTro
{
    /// <summary>
    /// Which server a request goes to, and so how it is secured: BELRENEXAuth uses the e key pair
    /// and sends no player key, ObriTro the player's p key pair; both answer checksummed zlib JSON.
    /// GameServer answers plain zlib text. Not the environment enum nested in ObriTroDomain.
    /// </summary>
    public enum ServerType
    {
        BELRENEXAuth,
        ObriTro,
        GameServer,
        BELRENEXLive,
    }

    public enum RequestType
    {
        GET,
        POST,
    }
}
