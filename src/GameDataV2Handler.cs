/*
 * Loads three per-player state files from LocalPath.GameStatePath, each named by
 * ObriTroUtilities.GameStateFileName() plus a suffix, and returns them as DictionaryExtended.
 * Saves and read status are stored as base64 text of UTF-8 JSON, while game state is decrypted,
 * base64-decoded and gzip-uncompressed before JSON parsing. When a file is missing, each method
 * converts the result of the older GameDataHandler.GetData instead. Only the game-state loader
 * retries a .bak copy and then falls back to default state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using ObriTro;

public class GameDataV2Handler
{
	public GameDataV2Handler ()
	{
	}

	public DictionaryExtended GetDataSaves(bool isBackup = false)
	{
		string path = LocalPath.GameStatePath;
		string Filename = ObriTroUtilities.GameStateFileName() + "Saves";

		if(isBackup) {
			Filename += ".bak";
		}

		// A missing file, including a missing .bak, yields the saves section of the older
		// GameData, which itself is default state when its own file is absent.
		if (!ObriTroUtilities.CheckForExists(path, Filename))
		{
			GameDataHandler gameDHandler = new GameDataHandler();
			GameData gData = gameDHandler.GetData();
			Dictionary<string, object> saves = gData.ToDictSaves();
			return new DictionaryExtended(saves);
		}



		byte[] bytes = System.IO.File.ReadAllBytes (path + Filename);

		if (bytes != null && bytes.Length > 0)
		{
			//Contains saves V2
			string dataStr = System.Text.Encoding.UTF8.GetString (bytes);

			byte[] output = ObriTro.ObriTroUtilities.DecodeBase64String (dataStr);

			string str = System.Text.Encoding.UTF8.GetString(output);

			Dictionary<string, object> dict = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>> (str);
			return new DictionaryExtended(dict);
		}
		// An empty file gives null here rather than trying the .bak copy, so callers must handle
		// null.
		return null;
	}

	public DictionaryExtended GetDataGame(bool isBackup = false)
	{
		string path = LocalPath.GameStatePath;
		string Filename = ObriTroUtilities.GameStateFileName() + "gameDataV2";

		if(isBackup) {
			Filename += ".bak";
		}

		if (!ObriTroUtilities.CheckForExists(path, Filename))
		{
			GameDataHandler gameDHandler = new GameDataHandler();
			GameData gData = gameDHandler.GetData();
			Dictionary<string, object> game = gData.ToDict();
			return new DictionaryExtended(game);
		}

		try {
			byte[] bytes = System.IO.File.ReadAllBytes (path + Filename);

			if (bytes != null && bytes.Length > 0)
			{
				string saveData = System.Text.Encoding.UTF8.GetString (bytes);
				saveData = UnityExtensions.EncryptionExtensions.Decrypt (saveData);

				// Decrypt signals failure with "-1"; that case, like an empty file, falls through
				// to the backup path below.
				if(saveData != "-1") {
					byte[] output = ObriTro.ObriTroUtilities.DecodeBase64String (saveData);

					string str = GZipStream.UncompressString (output);
					Dictionary<string, object> dict = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>> (str);
					return new DictionaryExtended(dict);
				}
			}
		} catch (ZlibException) {
			// A compression error ends the load with an exception and skips the backup retry.
			throw new SystemException("Invalid Data compression");
		}
		//Invalid Data, or an empty file as an interrupted write leaves.
		//Call backup
		if(!isBackup) {
			// Retries once with the .bak file; isBackup stops a second recursion, after which
			// default state from RunDefaultStateScript is returned.
			return GetDataGame(true);
		}
		GameData emptyData = new GameData();
		emptyData.RunDefaultStateScript();
		return new DictionaryExtended(emptyData.ToDict());
	}

	public DictionaryExtended GetDataRead(bool isBackup = false)
	{
		string path = LocalPath.GameStatePath;
		string Filename = ObriTroUtilities.GameStateFileName() + "Reads";

		if(isBackup) {
			Filename += ".bak";
		}

		if (!ObriTroUtilities.CheckForExists(path, Filename))
		{
			GameDataHandler gameDHandler = new GameDataHandler();
			GameData gData = gameDHandler.GetData();
			Dictionary<string, object> readStatus = gData.ToDictRead();
			return new DictionaryExtended(readStatus);
		}

		byte[] bytes = System.IO.File.ReadAllBytes (path + Filename);

		if (bytes != null && bytes.Length > 0)
		{
			//Contains read status V2
			string dataStr = System.Text.Encoding.UTF8.GetString (bytes);

			byte[] output = ObriTro.ObriTroUtilities.DecodeBase64String (dataStr);

			string str = System.Text.Encoding.UTF8.GetString(output);

			Dictionary<string, object> dict = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>> (str);
			return new DictionaryExtended(dict);
		}
		return null;
	}
}
