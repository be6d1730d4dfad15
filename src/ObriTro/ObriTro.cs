/*
 * Holds process-wide configuration as static members. ObriTroConstants holds fixed key strings and
 * file names. ObriTroDomain holds the server choice, base URLs and relative endpoint paths. The
 * settable properties (GameServerClientId, LogType, ConnectServer, ClientAppKey,
 * GameServerBaseUrl) are plain get/set wrappers over static fields, so every caller shares one
 * value per process and must assign them before anything reads them. The live base URL is derived
 * from ConnectServer, and endpoint paths, some with string.Format placeholders, are joined onto a
 * base.
 */
namespace ObriTro
{
/// <summary>
/// These are compile-time const strings, which C# copies into every assembly that uses them when it
/// is built, so changing a value means rebuilding those callers.
/// </summary>
public static class ObriTroConstants
{
	#region HTTP request/response header keys
	/// <summary>
	/// Callers use the quoted value as the key, so renaming a constant changes nothing at run time,
	/// while editing a value changes the key itself.
	/// </summary>
	public const string KEY_BELRENEX_ACCESS_TOKEN			= "BELRENEXAccessToken";
    public const string KEY_BELRENEX_USER_ID                 = "game_user_id";

    public const string KEY_BELRENEX_LAST_BIND_NETWORK       = "BELRENEXLastBindNetwork";

    public const string KEY_DEVICE_NAME					= "dn";
    public const string KEY_DEVICE_MODEL                = "v";
    public const string KEY_DEVICE_TYPE                 = "dp";
    public const string KEY_DEVICE_UUID					= "vid";
    public const string KEY_DEVICE_UNIQUE_IDENTIFIER	= "altvid";
    public const string KEY_CLIENT_APP_KEY				= "ak";
	public const string KEY_GAME_SERVER_CLIENT_ID		= "client_id";

    public const string KEY_TOKEN                       = "token";
	#endregion

	#region Common keys:data
    public const string KEY_REQUIRED_PARAM            = "GB_REQUIRED_PARAM";

    public const string KEY_CHECKSUM                  = "GB_CHECKSUM";

    /// <summary>
    /// KEY_GB_DEFAULT has a GB_-prefixed value, but the KEY_GB_DEFAULT_* constants after it have
    /// plain lowercase values; the shared prefix groups them in code only, not in their values.
    /// </summary>
    public const string KEY_GB_DEFAULT                = "GB_DEFAULT";
    public const string KEY_GB_DEFAULT_SERVER_ID      = "server_identifier";
    public const string KEY_GB_DEFAULT_PLAYER_KEY     = "player_key";
    public const string KEY_GB_DEFAULT_DEVICE_TOKEN   = "device_token";
    public const string KEY_GB_DEFAULT_DEVICE_TYPE    = "device_type";
    public const string KEY_GB_DEFAULT_LANGUAGE       = "language";
    public const string KEY_GB_DEFAULT_CLIENT_TIME    = "client_time";
    public const string KEY_GB_DEFAULT_GAME_CONFIGS   = "game_configs";
    public const string KEY_GB_DEFAULT_PUBLISHER_ID   = "publisher_id";
    public const string KEY_GB_DEFAULT_SESSION_TOKEN  = "session_token";
    public const string KEY_GB_DEFAULT_ACCOUNT_TYPE   = "account_type";
    public const string KEY_GB_DEFAULT_CLIENT_VERSION = "client_version";

    public const string KEY_GB_API_PARAMS             = "GB_API_PARAMS";
    public const string KEY_GB_FILES_VERSION          = "GB_FILES_VERSION";

    public const string KEY_GB_PLAYER_INFO                  = "GB_PLAYER_INFO";
    public const string KEY_GB_PLAYER_INFO_NAME             = "name";
    public const string KEY_GB_PLAYER_INFO_EXP              = "exp";
    public const string KEY_GB_PLAYER_INFO_LEVEL            = "level";
    public const string KEY_GB_PLAYER_INFO_PRIMARY_CURRENCY = "primary_currency";
    public const string KEY_GB_PLAYER_INFO_RESOURCES        = "resources";
    public const string KEY_GB_PLAYER_INFO_GL_ID            = "BELRENEX_live_id";
    public const string KEY_GB_PLAYER_INFO_GL_TOKEN         = "BELRENEX_live_token";

    public const string KEY_GB_PLAYER_SEQ_SPENDING_TRANS    = "seq_spending_transaction";

    public const string KEY_TABLE_HASH      = "key";
    public const string KEY_TABLE_DATA      = "data";
    public const string KEY_META_FILES		= "files_data";

	public const string KEY_CALL_DATA		= "call_data";

    public const string KEY_STATUS_DATA		= "status_data";
    public const string KEY_STATUS_MESSAGE	= "status_message";
    public const string KEY_STATUS_NUMBER	= "status_no";
	#endregion

	#region Common keys
    /// <summary>
    /// DEFAULT_GAME_STATE_PATH ends in '/', so a file name can be appended directly, for example
    /// with GAME_STATE_FILE giving DefaultState/gameState.
    /// </summary>
    public const string META_HASH_FILE_NAME = "hash";

    public const string GAME_STATE_FILE = "gameState";
    public const string DEFAULT_GAME_STATE_PATH = "DefaultState/";

    public const string TRANSACTION_HISTORY = "thistory";
	#endregion

    public const string KEY_ASSET_TYPE = "ass-t";

    /// <summary>
    /// Starts null, as static string fields do, and stays null until the GameServerClientId setter
    /// runs; the property adds no checks.
    /// </summary>
    static string s_gameServerClientId;
	public static string GameServerClientId
	{
		get
		{
			return s_gameServerClientId;
		}
		set
		{
		    s_gameServerClientId = value;
		}
	}

    public static string TokenFileName { get { return "user.sss"; } }

    public static string VersionInfoFileName { get { return "versionInfo.sss"; } }

	public static string LocalizationVersionFileName { get { return "localizationVer.sss"; } }
	static string s_logType;
	public static string LogType {
		get {
			return s_logType;
		}
		set {
			s_logType = value;
		}
	}
    public static string LogDeviceUrl { get { return "live_log/"; } }
}

/// <summary>
/// Server base URLs plus relative endpoint paths. Paths without a leading slash join directly after
/// UrlBELRENEXLiveServer, which ends in '/'. Paths starting with '/' and ending in '?' take their
/// query appended straight after.
/// </summary>
public sealed class ObriTroDomain
{
	//*******************LIVE*******************//
	static string s_urlBELRENEXLiveDevelopment                   = "http://live-dev.studio.example/";

	static string s_urlBELRENEXLiveProduction                    = "https://api.live.studio.example/";
    
    /// <summary>
    /// Chooses by ConnectServer: Live gives the production base and Development the development
    /// base, while Staging and Test fall through to an empty string, so a joined path then stays
    /// relative. string.Format("{0}", ...) returns the same text.
    /// </summary>
    public static string UrlBELRENEXLiveServer
    {
		get
		{
			if(s_serverType==ServerType.Live)
				return string.Format("{0}", s_urlBELRENEXLiveProduction);
			if(s_serverType ==ServerType.Development)
				return string.Format("{0}", s_urlBELRENEXLiveDevelopment);
			return string.Empty;
		}
    }
	//*******************LIVE*******************//


	public ObriTroDomain()
	{
		;
	}
	/// <summary>
	/// The members have explicit values 0 to 3, and a static field of this type starts at 0
	/// (Development), so renumbering changes the default server.
	/// </summary>
	public enum ServerType{
		Development=0,
		Staging=1,
		Live=2,
		Test=3,
	}
	/// <summary>
	/// There is no initializer, so the selected server is Development until ConnectServer is
	/// assigned.
	/// </summary>
	static ServerType s_serverType;
	public static ServerType ConnectServer{
		get{
			return s_serverType;
		}
		set{
			s_serverType=value;
		}
	}
    /// <summary>
    /// Starts empty, not null, as does s_gameServerBaseUrl below; neither setter checks what it is
    /// given.
    /// </summary>
    static string s_clientAppKey = string.Empty;
	public static string ClientAppKey
	{
		get
		{
			return s_clientAppKey;
		}
		set
		{
			s_clientAppKey = value;
		}
	}

    static string s_gameServerBaseUrl = string.Empty;
	public static string GameServerBaseUrl
	{
		get
		{
			return s_gameServerBaseUrl;
		}
		set
		{
			s_gameServerBaseUrl = value;
		}
	}

    public static string BELRENEXPageUrl { get { return "http://studio.example"; } }
    public static string BELRENEXTermsUrl { get { return "http://studio.example/terms.html"; } }
    public static string BELRENEXPolicyUrl { get { return "http://studio.example/policy.html"; } }

    /// <summary>
    /// The paths from here to GetUploadedImageUrl have no leading slash, and several contain
    /// placeholders that callers fill in with string.Format.
    /// </summary>
    public static string ResetPasswordUrl { get { return "accounts/generate_reset_password_link/"; } }

    public static string GuestLoginUrl                          { get { return "accounts/login/guest/?"; } }
    public static string CheckGuestAccount                      { get { return "accounts/guest/get/"; } }
    /// <summary>
    /// Needs two format arguments: {0} fills the path segment and {1} the delete_guest_acc query
    /// value.
    /// </summary>
    public static string BindToBELRENEXLiveForFacebookUrl            { get { return "accounts/{0}/bind_or_login/?delete_guest_acc={1}"; } }
    public static string BindToBELRENEXLiveForNetworkUrl             { get { return "accounts/bind/{0}/"; } }

    public static string UpdateBELRENEXLiveUserInfo                  { get { return "accounts/game_user/update/"; } }

    public static string VerifyReceiptUrl                       { get { return "wallet/android_verify_receipt_and_topup/?"; } }

	
    /// <summary>
    /// string.Format fills four values in order: ak, token, platform_type and device_token.
    /// </summary>
    public static string GetBELRENEXLiveDeviceTokenRegisterUrl		{ get { return "push_notification/bind_device/?ak={0}&token={1}&platform_type={2}&device_token={3}"; } }
    /// <summary>
    /// Same path as the line above, but only {0} to {2} are placeholders; the device_token value is
    /// literal text, so Format uses three arguments here.
    /// </summary>
    public static string GetPushNotificationRegisterUrl         { get { return "push_notification/bind_device/?ak={0}&token={1}&platform_type={2}&device_token=%@"; } }

    public static string GetUploadedImageUrl                    { get { return "sns_agent/{0}/upload_image/"; } }
	
	/// <summary>
	/// The paths from here on start with '/', so joining one to a base that already ends in '/'
	/// gives a double slash.
	/// </summary>
	public static string GetTimeUrl                             { get { return "/time?"; } }
	public static string CheckForUpdateUrl                      { get { return "/check_for_updates?"; } }
	public static string RegisterUrl                            { get { return "/register?"; } }
    public static string SessionUrl                             { get { return "/session?"; } }
	public static string GetDownloadLinkUrl                     { get { return "/get_download_link?"; } }
    
	public static string GetUpdateUrl                           { get { return "/get_update?"; } }
	public static string BuyInAppPurchase                       { get { return "/buy_in_app_purchase?"; } }
    public static string GuestSessionUrl                         {get {return "/guest_session?";}}
}
}
