/*
 * Holds process-wide game flags and content version numbers as static properties, and saves the
 * data-sheet and promo-asset versions to an encrypted file under LocalPath.DataPath.
 * SaveVersionInfo writes the two numbers joined by an underscore, so 3 and 7 become "3_7" before
 * encryption, and LoadVersionInfo reads that file back and parses both numbers. The Target
 * versions and the bool flags are not written to disk by this code.
 */
using UnityEngine;
using System.IO;
using UnityExtensions;
using ObriTro;

public static class GameStatus
{
    public static int DataSheetVersion { get; set; }
    public static int PromoAssetsVersion			{ get; set; }

	public static int TargetDataSheetVersion		{ get; set; }
	public static int TargetPromoAssetsVersion		{ get; set; }
	public static int TargetLocalizationVersion		{ get; set; }



    /// <summary>
    /// The static constructor runs before any member is first used, so IdleInGame starts true,
    /// every other flag starts false and every version starts at zero until LoadVersionInfo
    /// replaces the two saved ones.
    /// </summary>
    static GameStatus()
    {
        IdleInGame				= true;
        LoadingScene			= false;
        ConnectingFacbook		= false;
        InAppPurchasing			= false;
        ShowingInterstitial		= false;
        RatingApp				= false;
        ShowingPopup			= false;

        DataSheetVersion		= 0;
        PromoAssetsVersion		= 0;

		TargetDataSheetVersion	= 0;
		TargetPromoAssetsVersion= 0;
		TargetLocalizationVersion=0;
    }

    public static bool IdleInGame           { get; set; }
    public static bool LoadingScene         { get; set; }
    public static bool ConnectingFacbook    { get; set; }
    public static bool InAppPurchasing      { get; set; }
    public static bool ShowingInterstitial  { get; set; }
    public static bool RatingApp            { get; set; }
    public static bool ShowingPopup         { get; set; }

    public static void LoadVersionInfo()
    {
        if (ObriTroUtilities.CheckForExists(LocalPath.DataPath, ObriTroConstants.VersionInfoFileName))
        {
            // Any failure while reading, decrypting or parsing, such as text with no '_' part or
            // non-numeric text, is swallowed by the empty catch and leaves the versions unchanged.
            try
            {
                var str      = UnityExtensions.EncryptionExtensions.Decrypt(File.ReadAllText(LocalPath.DataPath + ObriTroConstants.VersionInfoFileName));
                // If decryption yields an empty string, the file is deleted and the versions keep
                // their current values.
                if (str == string.Empty)
                    File.Delete(LocalPath.DataPath + ObriTroConstants.VersionInfoFileName);
                else
                {
                    // Trim drops surrounding whitespace, and only the first two '_'-separated
                    // parts are read, so any extra parts are ignored.
                    var versions = str.Trim().Split('_');
                    GameStatus.DataSheetVersion     = int.Parse(versions[0]);
                    GameStatus.PromoAssetsVersion   = int.Parse(versions[1]);
                }
            }
            catch { }
        }
    }
    public static void SaveVersionInfo()
    {
        // CreateDirectory does nothing if the folder already exists, and CreateText overwrites any
        // earlier version file.
        System.IO.Directory.CreateDirectory(LocalPath.DataPath);
        var file = System.IO.File.CreateText(LocalPath.DataPath + ObriTroConstants.VersionInfoFileName);
        var content = string.Format("{0}_{1}", GameStatus.DataSheetVersion, GameStatus.PromoAssetsVersion);
        file.Write(UnityExtensions.EncryptionExtensions.Encrypt(content));
        file.Close();
    }
}
