/// <summary>
/// Holds shared settings: salt and IV strings, checkpoint and autosave slot numbers 1000 and 1001,
/// a license key, the localized database file name, and path fragments for saved screenshots and
/// the music folder. The slot numbers and database name are static fields that can change at run
/// time; the rest are compile-time constants.
/// </summary>
public static class GameConstants
{
	public const string SECURITY_SALT = "YOUR_SECURITY_SALT";
	
	public const string ENCRYPT_SALT =
		"YOUR_ENCRYPT_SALT";
	public const string ENCRYPT_IV = "YOUR_ENCRYPT_IV";
    
	public static int GAME_CHECKPOINT_SAVE_SLOT = 1000;
    public static int GAME_AUTOSAVE_SAVE_SLOT = 1001;

    public const string GOOGLE_LICENSE_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	public static string SQLITE_DB_FILE_NAME = "localized.sq";
    public const string SAVE_IMAGE_STORAGE_PATH = "/PrintScreenImage";
    public const string SAVE_IMAGE_STORAGE_FILE_NAME = "/save_slot_";
    public const string MUSIC_STORAGE_PATH = "/MusicRoom";
}
