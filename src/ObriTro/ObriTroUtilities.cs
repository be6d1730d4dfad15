using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JsonFx.Json;
using UnityEngine;

namespace ObriTro
{
    public static class ObriTroUtilities
    {
        private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Unix time in seconds, UTC.
        /// </summary>
        public static long CurrentTimeStamp()
        {
            return (long)(DateTime.UtcNow - s_epoch).TotalSeconds;
        }

        public static DateTime ConvertFromUnixTimestamp(long timestamp)
        {
            return s_epoch.AddSeconds(timestamp);
        }

        public static float RootScreenWidth()
        {
            return Screen.width;
        }

        public static float RootScreenHeight()
        {
            return Screen.height;
        }

        /// <summary>
        /// The folder ends with its separator, so the two are joined as they stand.
        /// </summary>
        public static bool CheckForExists(string folder, string fileName)
        {
            return File.Exists(folder + fileName);
        }

        /// <summary>
        /// Prefix of every state file; the callers append "gameDataV2", "Saves", "Reads" or a slot.
        /// </summary>
        public static string GameStateFileName()
        {
            return ObriTroConstants.GAME_STATE_FILE;
        }

        public static byte[] DecodeBase64String(string data)
        {
            return Convert.FromBase64String(data);
        }

        public static string EncodeBytesToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// The request body as JSON: the GB_DEFAULT block of the current player, then the body's
        /// own fields, if any.
        /// </summary>
        public static string GetPostData(Dictionary<string, object> body, bool log = true)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(ObriTroConstants.KEY_GB_DEFAULT, GameUtility.GetGameStateManager().m_GB_DEFAULT.toDictionary());
            if (body != null)
            {
                foreach (KeyValuePair<string, object> pair in body)
                {
                    data[pair.Key] = pair.Value;
                }
            }

            string postData = JsonWriter.Serialize(data);
            if (log)
            {
                D.Log("Post data: " + postData);
            }
            return postData;
        }

        public static bool IsNetworkNotAvailable()
        {
            return Application.internetReachability == NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Lower-case hex SHA-256 of the data followed by the salt.
        /// </summary>
        public static string calculateServerChecksum(byte[] data, string salt)
        {
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            byte[] salted = new byte[data.Length + saltBytes.Length];
            Buffer.BlockCopy(data, 0, salted, 0, data.Length);
            Buffer.BlockCopy(saltBytes, 0, salted, data.Length, saltBytes.Length);

            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (byte b in sha.ComputeHash(salted))
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
