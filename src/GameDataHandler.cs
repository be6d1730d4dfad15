using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using ObriTro;
using UnityExtensions;
using JsonFx.Json;
using Ionic.Zlib;

public class GameDataHandler
{
	public GameDataHandler()
	{
	}

	/// <summary>
	/// Loads gameData; a missing file gives a new default GameData, and if decryption returns "-1"
	/// or the file is empty it tries the .bak copy once.
	/// </summary>
	public GameData GetData(bool isBackup = false)
	{
		string path = LocalPath.GameStatePath;
		string Filename = ObriTroUtilities.GameStateFileName() + "gameData";
		if(isBackup) {
			Filename += ".bak";
		}
		if (!ObriTroUtilities.CheckForExists(path, Filename))
		{
			GameData _gameData = new GameData();
			_gameData.RunDefaultStateScript();
			return _gameData;
		}

		try {
			byte[] bytes = File.ReadAllBytes (path + Filename);

			if (bytes != null && bytes.Length > 0)
			{
				
				string saveData = System.Text.Encoding.UTF8.GetString (bytes);
				saveData = UnityExtensions.EncryptionExtensions.Decrypt (saveData);

				// Decrypt signals failure with "-1"; otherwise the text is base64 of
				// gzip-compressed JSON.
				if (saveData != "-1") {
					byte[] output = ObriTro.ObriTroUtilities.DecodeBase64String (saveData);

					string str = GZipStream.UncompressString (output);
					Dictionary<string, object> dict = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>> (str);

					GameData gameData = new GameData ();
					gameData.FromDict (new ObriTro.DictionaryExtended (dict));
					return gameData;
				}
			}
		} catch (ZlibException) {
			throw new SystemException("Invalid Data compression");
		}
		//Invalid Data, or an empty file as an interrupted write leaves.
		//Call backup
		if(!isBackup) {
			return GetData(true);
		}
		GameData emptyData = new GameData();
		emptyData.RunDefaultStateScript();
		return emptyData;
	}
}
