using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zlib;
using JsonFx.Json;
using UnityEngine;
using UnityExtensions;

namespace ObriTro
{
    /// <summary>
    /// Holds the game data and the current player and writes them in the formats their readers
    /// expect: gameDataV2 and player slots encrypted base64 of gzip JSON, Saves and Reads plain
    /// base64 JSON, all under LocalPath.GameStatePath.
    /// </summary>
    public class GameStateManager : CSingleton
    {
        public enum SaveDataType
        {
            PlayerData,
        }

        public GB_DEFAULT m_GB_DEFAULT = new GB_DEFAULT();

        private GameData m_gameData;

        private Player m_gamePlayer;

        /// <summary>
        /// A fresh player, as for a new game, until a game is started or loaded.
        /// </summary>
        public Player GamePlayer
        {
            get { return m_gamePlayer ?? (m_gamePlayer = new GamePlayerHandler().GetPlayer(99999)); }
            internal set { m_gamePlayer = value; }
        }

        /// <summary>
        /// Read from disk on first use; missing files give a fresh profile.
        /// </summary>
        public GameData GetGameData
        {
            get
            {
                if (m_gameData == null)
                {
                    GameDataV2Handler handler = new GameDataV2Handler();
                    GameData gameData = new GameData();
                    gameData.FromDictSaves(handler.GetDataSaves());
                    gameData.FromDictGameData(handler.GetDataGame());
                    gameData.FromDictReadData(handler.GetDataRead());
                    m_gameData = gameData;
                }
                return m_gameData;
            }
        }

        public void persistReadAndGameData()
        {
            GameData gameData = GetGameData;
            string game = ObriTroUtilities.EncodeBytesToBase64(GZipStream.CompressString(JsonWriter.Serialize(gameData.ToDict())));
            WriteState(LocalPath.GameStatePath, "gameDataV2", game.Encrypt());
            WriteState(LocalPath.GameStatePath, "Reads", EncodePlain(gameData.ToDictRead()));
            gameData.IsDirty = false;
        }

        /// <summary>
        /// Game data changed since its last write is written when the app goes to the background or
        /// quits. Service.OnApplicationQuit may run first; its Destroy of the host waits for the end
        /// of the frame.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)
                OnApplicationQuit();
        }

        void OnApplicationQuit()
        {
            if (m_gameData != null && m_gameData.IsDirty)
                persistReadAndGameData();
        }

        public void persistSaveData()
        {
            WriteState(LocalPath.GameStatePath, "Saves", EncodePlain(GetGameData.ToDictSaves()));
        }

        /// <summary>
        /// Writes the current player to the slot, in the test-run folder while a test runs.
        /// </summary>
        public void saveData(int slot)
        {
            string folder = Service.Get<TestService>().onTest ? LocalPath.TestRunPath : LocalPath.GameStatePath;
            string player = ObriTroUtilities.EncodeBytesToBase64(GZipStream.CompressString(JsonWriter.Serialize(GamePlayer.ToDict())));
            WriteState(folder, slot.ToString(), player.Encrypt());
            GamePlayer.IsDirty = false;
        }

        /// <summary>
        /// Saves at the end of the frame, so the line that asked for it is shown first, together
        /// with the slot list that labels it.
        /// </summary>
        public void AsyncSave(int slot, SaveDataType type)
        {
            StartCoroutine(AsyncSaveCoroutine(slot, type));
        }

        private IEnumerator AsyncSaveCoroutine(int slot, SaveDataType type)
        {
            yield return new WaitForEndOfFrame();
            if (type == SaveDataType.PlayerData)
            {
                saveData(slot);
                persistSaveData();
            }
        }

        private static string EncodePlain(Dictionary<string, object> dict)
        {
            return ObriTroUtilities.EncodeBytesToBase64(Encoding.UTF8.GetBytes(JsonWriter.Serialize(dict)));
        }

        /// <summary>
        /// The copy being replaced is kept as .bak, which the readers fall back to when a file
        /// does not decrypt.
        /// </summary>
        private static void WriteState(string folder, string name, string content)
        {
            Directory.CreateDirectory(folder);
            string path = folder + ObriTroUtilities.GameStateFileName() + name;
            if (File.Exists(path))
            {
                File.Copy(path, path + ".bak", true);
            }
            File.WriteAllText(path, content);
        }
    }
}
