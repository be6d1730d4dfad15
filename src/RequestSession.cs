/*
 * Plain data classes: a social-mapping request and the responses for credentials, registration,
 * session and purchases. The session and purchase responses share UnlockedData arrays, and each
 * UnlockedData entry carries one unlocked chapter number.
 */
using ObriTro;

public sealed class MapSocialRequest
{
    public string name;
    public string social_id;
    public TYPE_SOCIAL social_type;
}

public sealed class S3CredentialsResponse
{
    public string access_key;
    public string secret_key;
    public string session_token;
    public string region;
    public string bucket_name;
    public string save_path;
    public long expire_time;
}

public sealed class RegisterResponse
{
	public string player_key;
	public string refresh_token;
	public string encrypt_key;
	public string iv_key;
}

public sealed class SessionResponse
{
	public string player_key;
	public string session_token;
	public string dlc_token;
	public string refresh_token;
	public UnlockedData[] unlock_data;	
}

public sealed class IAPResponse
{
    public string id;
    public UnlockedData[] unlock_data;
}

/// <summary>
/// Unlike the other types here, this class is not sealed.
/// </summary>
public class UnlockedData
{
	public int unlocked_chapter;

}
