/*
 * Loads the saved player for a save slot, or builds a new GamePlayer with its default state script
 * when the slot has no file. A saved file is read as UTF-8 text, decrypted with the string Decrypt
 * extension, base64-decoded, gzip-decompressed, parsed as a JSON dictionary and handed to
 * GamePlayer.FromDict. TestService decides whether the test-run folder or the game-state folder is
 * used.
 */
using UnityEngine;
using ObriTro;
using System.IO;
using Ionic.Zlib;
using System.Text;
using System;
using JsonFx.Json;
using UnityExtensions;
using System.Collections.Generic;


public class GamePlayerHandler : IGameState
{
	public Player GetPlayer(int slotID)
	{
        string folder;
        if (Service.Get<TestService>().onTest)
        {
            folder = LocalPath.TestRunPath;
        }
        else
        {
            folder = LocalPath.GameStatePath;

        }

        // The slot number is appended to the file name, so slot 3 reads GameStateFileName()
        // followed by "3" inside the chosen folder.
        string path = folder + ObriTroUtilities.GameStateFileName() + slotID;

        if (!ObriTroUtilities.CheckForExists(folder, ObriTroUtilities.GameStateFileName() + slotID))
        {
            GamePlayer player = new GamePlayer();
            player.RunDefaultStateScript();
            return player;
        }
        else
        {
            try
            {
                byte[] dataByte = File.ReadAllBytes(path);

                // An empty file skips this block, and the method then returns null instead of a
                // default player.
                if (dataByte != null && dataByte.Length > 0)
                {
                    string innerString = Encoding.UTF8.GetString(dataByte);
                    string json = innerString.Decrypt(); //decrypt

                    byte[] bytes = ObriTroUtilities.DecodeBase64String(json);
                    string unzippedInfo = GZipStream.UncompressString(bytes);
                    Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(unzippedInfo);
                    GamePlayer player = new GamePlayer();
                    player.FromDict(new DictionaryExtended(dict));

                    return player;
                }
            }
            catch (ZlibException)
            {
                // Only zlib failures become a SystemException; other exceptions from the read or
                // parse steps propagate unchanged.
                throw new SystemException("Invalid Data compression");
            }
        }

        return null;
	}
}
