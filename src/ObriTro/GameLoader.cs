using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace ObriTro
{
    /// <summary>
    /// Loads the game's catalogues from the xmlfiles bundle, configures the server connection and
    /// loads players into the GameStateManager service.
    /// </summary>
    public class GameLoader
    {
        private static GameLoader s_instance;

        public static GameLoader Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GameLoader();
                }
                return s_instance;
            }
        }

        public VNAchievementsData AchivementsData { get; private set; }
        public VNRelationshipChartData RelationshipData { get; private set; }
        public VNGalleryData GalleryData { get; private set; }
        public VNMusicData MusicData { get; private set; }
        public VNEndingsData EndingsData { get; private set; }
        public VNJournalData JournalData { get; private set; }
        public VNCreditsData CreditsData { get; private set; }

        /// <summary>
        /// Every relationship variable name, so a player variable can be told to be one.
        /// </summary>
        public Dictionary<string, bool> RelationshipDataVariables { get; private set; }

        private Dictionary<int, VNBranchTreeData> m_branchTrees = new Dictionary<int, VNBranchTreeData>();

        /// <summary>
        /// The same object whether reached here or through Service.Get.
        /// </summary>
        public GameStateManager GameStateManager
        {
            get { return Service.Get<GameStateManager>(); }
        }

        public void LoadGameStateDatas()
        {
            AchivementsData = LoadData<VNAchievementsData>("VNAchievementsData");
            RelationshipData = LoadData<VNRelationshipChartData>("VNRelationshipChartData");
            GalleryData = LoadData<VNGalleryData>("VNGalleryData");
            MusicData = LoadData<VNMusicData>("VNMusicData");
            EndingsData = LoadData<VNEndingsData>("VNEndingsData");
            JournalData = LoadData<VNJournalData>("VNJournalData");
            CreditsData = LoadData<VNCreditsData>("VNCreditsData");

            RelationshipDataVariables = new Dictionary<string, bool>();
            foreach (VNRelationshipStatus status in RelationshipData.relationshipstatus)
            {
                RelationshipDataVariables[status.variable] = true;
            }
            m_branchTrees.Clear();
        }

        /// <summary>
        /// Branch trees are read per chapter on first use; a chapter without one gives null.
        /// </summary>
        public VNBranchTreeData getBranchTreeData(int chapter)
        {
            VNBranchTreeData data;
            if (!m_branchTrees.TryGetValue(chapter, out data))
            {
                data = LoadData<VNBranchTreeData>("VNBranchTreeData" + chapter);
                m_branchTrees[chapter] = data;
            }
            return data;
        }

        /// <summary>
        /// The server address and keys come from the host's settings, the
        /// GAME_SERVER_* environment variables; what is not set stays as it was.
        /// </summary>
        public void Configure()
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (!string.IsNullOrEmpty(url))
            {
                ObriTroDomain.GameServerBaseUrl = url.TrimEnd('/');
            }

            HttpTask.security_salt = Environment.GetEnvironmentVariable("GAME_SERVER_SALT") ?? HttpTask.security_salt;
            HttpTask.e_token = Environment.GetEnvironmentVariable("GAME_SERVER_KEY") ?? HttpTask.e_token;
            HttpTask.e_iv = Environment.GetEnvironmentVariable("GAME_SERVER_IV") ?? HttpTask.e_iv;
        }

        /// <summary>
        /// Builds the player from the slot; a slot with no file, such as 99999 for a new game,
        /// gives a fresh player.
        /// </summary>
        public void LoadGame(int slot)
        {
            IGameState handler = new GamePlayerHandler();
            GameStateManager.GamePlayer = handler.GetPlayer(slot);
        }

        private T LoadData<T>(string assetName) where T : class
        {
            TextAsset data = Service.Get<AssetService>().GetRegularAsset<TextAsset>("xmlfiles", assetName);
            if (data == null)
            {
                return null;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(new StringReader(data.text));
        }
    }
}
