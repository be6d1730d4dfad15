/*
 * Holds the player's persistent state: save slots, read-text flags, unlocks for achievements,
 * gallery, endings, gimmicks, branch-tree icons, QTEs and DLC, plus VN variables, account
 * credentials and pending in-app purchase receipts. Initialise the collections with
 * RunDefaultStateScript for a new player or with FromDict when loading, because most accessors
 * dereference them without null checks. Mutators set IsDirty, while receipt and server-response
 * handlers persist right away through the game state manager. For saving, the state is split into
 * three payloads: ToDictSaves for slots, ToDictRead for read text and ToDict for everything else.
 * FromDict reads all three back from one dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using ObriTro;
using Steamworks;

public class GameData {
    public static string SAVE_DATA_VERSION = "v5";
    /// <summary>
    /// Prefixes PlayerPrefs keys, so the QTE difficulty is read from "v5QuickTimeDifficulty".
    /// </summary>
    public static string PLAYER_PREFS_VERSION = "v5";
    /// <summary>
    /// Combined with BUILD_TYPE to stamp every payload's "saveVersion", for example "1.1.1_MOBILE".
    /// </summary>
    public static string GAME_VERSION = "1.1.1";

    /// <summary>
    /// Tested as a flags value through isBuildType, so a build can match more than one type.
    /// </summary>
    public static BUILD_TYPE_ENUM BUILD_TYPE = BUILD_TYPE_ENUM.MOBILE;

    /// <summary>
    /// Set by the progress and unlock setters. Nothing in this class clears it.
    /// </summary>
    public bool IsDirty = false;
    public bool isSaveDisable = false;
    /// <summary>
    /// These four credentials come from ProcessRegisterResponse. ToDict stores iv under "shivy" and
    /// salt under "sugar", and FromDictGameData reads them back under the same keys.
    /// </summary>
    public string playerKey;
    public string iv;
    public string salt;
    public string refresh_token;

    /// <summary>
    /// Receipts not yet confirmed by the server, keyed by product id. They are only reloaded on the
    /// device that saved them.
    /// </summary>
    public Dictionary<string, IAPReceiptData> unprocessed_receipt_data;

    /// <summary>
    /// These act as sets: a present key means unlocked or encountered, and the stored value is
    /// true. They are typed as object so they round-trip through the dictionary serialisation.
    /// </summary>
    private Dictionary<string, object> gimmicksData;
    private Dictionary<string, object> achivementsData;
    private Dictionary<string, object> saveData;
    /// <summary>
    /// Nested as chapter, then icon id, then true.
    /// </summary>
    private Dictionary<string, object> branchingTreeData;
    private Dictionary<string, object> galleryData;
    private Dictionary<string, object> endingData;
    private Dictionary<string, object> game_vn_variables;
    /// <summary>
    /// Nested as stage, then text id, then true.
    /// </summary>
    private Dictionary<string, object> readTextData;
    /// <summary>
    /// Keys are the QTE id joined to the difficulty, such as "boss-2".
    /// </summary>
    private Dictionary<string, object> QTEData;
    private Dictionary<string, object> dlcData;
    public DLCVersionsData DlcVersionsData;

    /// <summary>
    /// Writing this field directly skips the IsDirty flag that the DiscountTimer property sets.
    /// </summary>
    public string discountTimer;

    //NON PERMANENT
    public string saveVersion = null;

    public GameData() {
    }

    public void setSaveData(int slot, string data)
    {
        string ldata = getSaveData(slot);

        // getSaveData returns null for a slot holding a null value as well as a missing one, so
        // the slot is set by key rather than added.
        if (ldata == null)
        {
            saveData[slot.ToString()] = data;
            IsDirty = true;
        }
        else
        {
            saveData[slot.ToString()] = data;
            IsDirty = true;
        }

        
    }

    /// <summary>
    /// The slot key is the slot number as a string, so slot 3 is stored under "3". saveData must
    /// already be set by RunDefaultStateScript or FromDictSaves.
    /// </summary>
    public string getSaveData(int slot)
    {
        object tobj = null;

        saveData.TryGetValue(slot.ToString(), out tobj);

        if (tobj == null)
            return null;
        else
            return tobj.ToString();
    }

    public int getGameVNVariable(string key)
    {
        // A missing dictionary or key reads as 0, so unset variables default to zero.
        if (game_vn_variables == null || !game_vn_variables.ContainsKey(key))
            return 0;
        return (int)game_vn_variables[key];
    }

    public void setGameVNVariable(string key, int value)
    {
        // Unlike the getter, this requires game_vn_variables to be non-null.
        game_vn_variables[key] = value;
        IsDirty = true;
    }

    public void setAchivementClaimed(string id)
    {
        achivementsData[id] = true;
        // Runs after the new id is stored, so the all-unlocked check counts it.
        AchievementManager.CheckAchievementAllUnlocked();

        // Steam is only updated on Steam builds once Steam is initialised. Id "5" becomes
        // "ACHIEVEMENT_5", and StoreStats sends the change.
        if( isBuildType( BUILD_TYPE_ENUM.STEAM ) && SteamManager.Initialized )
        {
            SteamUserStats.SetAchievement("ACHIEVEMENT_" + id );
            SteamUserStats.StoreStats();
        }

        IsDirty = true;
    }

    public bool isAchivementUnlocked(string id)
    {
        return achivementsData.ContainsKey(id.ToString());
    }

    /// <summary>
    /// Resends every locally stored achievement id to Steam, then calls StoreStats once for the
    /// whole batch.
    /// </summary>
    public void ReUnlockAllUnlockedAchivements()
    {
        foreach (KeyValuePair<string, object> pair in achivementsData)
        {
            SteamUserStats.SetAchievement("ACHIEVEMENT_" + pair.Key );
        }
        SteamUserStats.StoreStats();
    }

    public void setGalleryUnlocked(string id)
    {
        galleryData[id] = true;
        IsDirty = true;
    }

    public bool isGalleryUnlocked(string id)
    {
        return galleryData.ContainsKey(id.ToString());
    }

    //QUICK TIME EVENT
    public void setQTECompleted(string id)
    {
        // GetInt returns 0 when the key has never been set, so an unset difficulty gives a key
        // like "boss-0".
        int difficulty = PlayerPrefs.GetInt(PLAYER_PREFS_VERSION + "QuickTimeDifficulty");
        QTEData[id + "-" + difficulty] = true;
        IsDirty = true;
    }

    public bool isQTECompleted(string id)
    {
        // Looks up the key exactly as passed; no difficulty suffix is added here.
        return QTEData.ContainsKey(id.ToString());
    }

    public string DiscountTimer
    {
        get
        {
            return discountTimer;
        }
        // Routing writes through this setter is what marks the data for saving.
        set { discountTimer = value; IsDirty = true; }
    }

    public void setDLCUnlocked(string dlcID)
    {
        dlcData[dlcID] = true;
        IsDirty = true;
    }

    public bool isDLCUnlocked(string dlcID)
    {
        if (dlcData == null || !dlcData.ContainsKey(dlcID))
            return false;

        // A missing dictionary or key counts as locked; a present value is unboxed as bool.
        return (bool)dlcData[dlcID];
    }

    //BRANCH TREE
    public void setBranchTreeIconUnlocked(string chapter, string id)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // Reuses the chapter's existing inner dictionary so earlier icons are kept, or adds a new
        // empty one for a first-seen chapter. The stored value must be a Dictionary<string,
        // object> for the `as` cast to succeed.
        if (branchingTreeData.ContainsKey(chapter))
        {
            dict = branchingTreeData[chapter] as Dictionary<string, object>;
            branchingTreeData[chapter] = dict;
        }
        else
        {
            branchingTreeData.Add(chapter, dict);
        }
        dict[id] = true;
        IsDirty = true;
    }

    public bool isBranchTreeIconUnlocked(string chapter, string id)
    {
        if (!branchingTreeData.ContainsKey(chapter))
            return false;
        return (branchingTreeData[chapter] as Dictionary<string, object>).ContainsKey(id);
    }

    //ENDING
    public void setEndingUnlocked(string id)
    {
        endingData[id] = true;
        IsDirty = true;
    }

    public bool isEndingUnlocked(string id)
    {
        return endingData.ContainsKey(id.ToString());
    }

    public bool isAnyEndingUnlocked()
    {
        // True as soon as any ending key exists, whatever its id.
        return endingData.Count > 0;
    }

    public bool isGimmickEncountered(string id)
    {
        return gimmicksData.ContainsKey(id.ToString());
    }

    public void SetGimmickEncountered(string id)
    {
        gimmicksData[id] = true;
        IsDirty = true;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so edits through it change the saved data without
    /// setting IsDirty.
    /// </summary>
    public Dictionary<string, object> GetGimmicksDict
    {
        get
        {
            return gimmicksData;
        }
    }

    //READ TEXT
    public void setTextAsRead(string stage, string id)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // Same nesting pattern as the branch tree: reuse the stage's inner dictionary or create
        // one, then flag the id.
        if (readTextData.ContainsKey(stage))
        {
            dict = readTextData[stage] as Dictionary<string, object>;
            readTextData[stage] = dict;
        }
        else
        {
            readTextData.Add(stage, dict);
        }
        dict[id] = true;
        IsDirty = true;
    }

    public static bool isBuildType( BUILD_TYPE_ENUM type )
    {
        // Flag test against the static BUILD_TYPE, so it is true when every bit of type is set
        // there.
        return FlagsHelper.IsSet<BUILD_TYPE_ENUM>( GameData.BUILD_TYPE, type );
    }

    public bool isTextAlreadyRead(string stage, string id)
    {
        if (!readTextData.ContainsKey(stage))
            return false;
        return (readTextData[stage] as Dictionary<string, object>).ContainsKey(id);
    }

    //SAVE LOAD
    public Dictionary<string, object> ToDictSaves()
    {
        // Save slots only, stamped with the same saveVersion format as the other payloads.
        Dictionary<string, object> dict = new Dictionary<string, object>();

        if (saveData != null)
            dict.Add("saveData", saveData);
        
        dict.Add("saveVersion", GAME_VERSION + "_" + GameData.BUILD_TYPE );

        return dict;
    }

    /// <summary>
    /// Read-text flags only, kept apart from the slot and progress payloads.
    /// </summary>
    public Dictionary<string, object> ToDictRead()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();

        if (readTextData != null)
            dict.Add("readTextData", readTextData);
        
        dict.Add("saveVersion", GAME_VERSION + "_" + GameData.BUILD_TYPE );

        return dict;
    }

    /// <summary>
    /// Null fields are left out rather than written as null. Slots and read text are not included
    /// here.
    /// </summary>
    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();

        if (gimmicksData != null)
            dict.Add("gimmicksData", gimmicksData);
        if (achivementsData != null)
            dict.Add("achivementsData", achivementsData);
        if (branchingTreeData != null)
            dict.Add("branchingTreeData", branchingTreeData);
        if (galleryData != null)
            dict.Add("galleryData", galleryData);
        if (endingData != null)
            dict.Add("endingData", endingData);
        if (game_vn_variables != null)
            dict.Add("game_vn_variables", game_vn_variables);
        if (QTEData != null)
            dict.Add("QTEData", QTEData);
        if (discountTimer != null)
            dict.Add("discountTimer", discountTimer);
        if (dlcData != null)
            dict.Add("dlcData", dlcData);
        if (playerKey != null)
            dict.Add("playerKey", playerKey);
        if (iv != null)
            dict.Add("shivy", iv);
        if (salt != null)
            dict.Add("sugar", salt);
        if (refresh_token != null)
            dict.Add("refresh_token", refresh_token);
        if (DlcVersionsData != null)
            dict.Add("dlcVersionsData", DlcVersionsData.ToDict());

        // Each receipt is flattened with its own ToDict so the payload holds only dictionaries and
        // strings.
        if (unprocessed_receipt_data != null)
        {
            Dictionary<string, object> zz = new Dictionary<string, object>();
            foreach (KeyValuePair<string, IAPReceiptData> data in unprocessed_receipt_data)
            {
                zz.Add(data.Key, data.Value.ToDict());
            }
            dict.Add("receipt_datas", zz);
        }

        // Tags the payload with this device's id. FromDictGameData compares it before restoring
        // receipts.
        dict.Add("uuid", SystemInfo.deviceUniqueIdentifier);
        dict.Add("saveVersion", GAME_VERSION + "_" + BUILD_TYPE);
        return dict;
    }

    public void FromDictSaves(ObriTro.DictionaryExtended info)
    {
        saveData = info.Get<Dictionary<string, object>>("saveData");
    }

    /// <summary>
    /// One dictionary can carry all three payloads; each reader takes only its own keys.
    /// </summary>
    public void FromDict(ObriTro.DictionaryExtended info)
    {
        FromDictSaves(info);
        FromDictGameData(info);
        FromDictReadData(info);

    }

    public void FromDictReadData(ObriTro.DictionaryExtended info)
    {
        readTextData = info.Get<Dictionary<string, object>>("readTextData");
    }

    public void FromDictGameData(ObriTro.DictionaryExtended info)
    {
        // Takes the stamp written at save time, for example "1.1.1_MOBILE", not the running
        // version.
        saveVersion = info.Get<string>("saveVersion");
        gimmicksData = info.Get<Dictionary<string, object>>("gimmicksData");
        achivementsData = info.Get<Dictionary<string, object>>("achivementsData");
        branchingTreeData = info.Get<Dictionary<string, object>>("branchingTreeData");
        galleryData = info.Get<Dictionary<string, object>>("galleryData");
        endingData = info.Get<Dictionary<string, object>>("endingData");
        game_vn_variables = info.Get<Dictionary<string, object>>("game_vn_variables");
        QTEData = info.Get<Dictionary<string, object>>("QTEData");
        // Only QTEData is replaced with an empty dictionary when missing; the other collections
        // stay null if their key is absent.
        if (QTEData == null)
            QTEData = new Dictionary<string, object>();

        dlcData = info.Get<Dictionary<string, object>>("dlcData");

        discountTimer = info.Get<string>("discountTimer");
        playerKey = info.Get<string>("playerKey");
        iv = info.Get<string>("shivy");
        salt = info.Get<string>("sugar");
        refresh_token = info.Get<string>("refresh_token");

        // Always rebuilt from scratch, so no package data from a previous load survives.
        DlcVersionsData = new DLCVersionsData();
        DlcVersionsData.FromDict(new DictionaryExtended(info.Get<Dictionary<string, object>>("dlcVersionsData")));

        // Pending receipts are restored only when the saved device id matches this device;
        // otherwise unprocessed_receipt_data is left as it was.
        if (info.Get<string>("uuid") == SystemInfo.deviceUniqueIdentifier)
        {
            Dictionary<string, object> zz = info.Get<Dictionary<string, object>>("receipt_datas");
            if (zz != null)
            {
                unprocessed_receipt_data = new Dictionary<string, IAPReceiptData>();
                foreach (KeyValuePair<string, object> data in zz)
                {
                    IAPReceiptData d = new IAPReceiptData();
                    d.FromDict(new DictionaryExtended(data.Value as Dictionary<string, object>));
                    unprocessed_receipt_data.Add(data.Key, d);
                }
            }

        }
    }

    public void AddUnprocessReceipt(IAPReceiptData data)
    {
        if (unprocessed_receipt_data == null)
        {
            unprocessed_receipt_data = new Dictionary<string, IAPReceiptData>();
        }

        // Keyed by productid, so a second pending receipt for the same product makes Add throw.
        // Persisting immediately keeps the receipt if the app closes before the server replies.
        unprocessed_receipt_data.Add(data.productid, data);

        GameUtility.GetGameStateManager().persistReadAndGameData();
    }

    /// <summary>
    /// Returns whichever entry the dictionary enumerates first, or null when there is none; the
    /// loop body always exits on its first pass.
    /// </summary>
    public IAPReceiptData GetUnprocessedReceipt()
    {
        if (unprocessed_receipt_data == null || unprocessed_receipt_data.Count == 0)
        {
            return null;
        }

        foreach (KeyValuePair<string, IAPReceiptData> data in unprocessed_receipt_data)
        {
            IAPReceiptData rdata = null;

            rdata = data.Value;

            return rdata;
        }
        return null;
    }

    /// <summary>
    /// Does nothing when there are no receipts, and an unknown id is simply not removed.
    /// </summary>
    void RemoveUnprocessedReceipt(string id)
    {
        if (unprocessed_receipt_data == null || unprocessed_receipt_data.Count == 0)
        {
            return;
        }

        unprocessed_receipt_data.Remove(id);
    }

    /// <summary>
    /// Clears and persists, but does nothing at all, including no persist, when the dictionary was
    /// never created.
    /// </summary>
    public void ClearUnprocessedReceipt()
    {
        if (unprocessed_receipt_data == null)
        {
            return;
        }

        unprocessed_receipt_data.Clear();
        GameUtility.GetGameStateManager().persistReadAndGameData();
    }

    /// <summary>
    /// Resets every progress collection to empty. Credentials, the discount timer and pending
    /// receipts are left untouched.
    /// </summary>
    public void RunDefaultStateScript()
    {
        gimmicksData = new Dictionary<string, object>();
        achivementsData = new Dictionary<string, object>();
        saveData = new Dictionary<string, object>();
        branchingTreeData = new Dictionary<string, object>();
        galleryData = new Dictionary<string, object>();
        endingData = new Dictionary<string, object>();
        game_vn_variables = new Dictionary<string, object>();
        readTextData = new Dictionary<string, object>();
        QTEData = new Dictionary<string, object>();
        dlcData = new Dictionary<string, object>();
        DlcVersionsData = new DLCVersionsData();
    }

    public void ProcessRegisterResponse(RegisterResponse res)
    {
        // The key names differ: iv_key fills iv and encrypt_key fills salt.
        playerKey = res.player_key;
        refresh_token = res.refresh_token;
        iv = res.iv_key;
        salt = res.encrypt_key;

        GameUtility.GetGameStateManager().persistReadAndGameData();
    }

    public void ProcessSessionResponse(SessionResponse res)
    {
        refresh_token = res.refresh_token;
        // The server's unlock list replaces local DLC state completely, so a chapter missing from
        // the response becomes locked. Keys are chapter numbers as strings, matching
        // GetHighestUnlockedChapter.
        dlcData = new Dictionary<string, object>();
        if (res.unlock_data != null)
        {
            foreach (UnlockedData bb in res.unlock_data)
            {
                setDLCUnlocked(bb.unlocked_chapter.ToString());
            }
        }

        GameUtility.GetGameStateManager().persistReadAndGameData();
    }

    public void ProcessIAPResponse(IAPResponse res)
    {
        // Same replacement as for a session response, then the receipt named by the response id is
        // dropped before persisting.
        dlcData = new Dictionary<string, object>();
        if (res.unlock_data != null)
        {
            foreach (UnlockedData bb in res.unlock_data)
            {
                setDLCUnlocked(bb.unlocked_chapter.ToString());
            }
        }

        // Reached through the instance returned by GameUtility.GetGameData(); the private method
        // is callable because it is the same class.
        GameUtility.GetGameData().RemoveUnprocessedReceipt(res.id);

        GameUtility.GetGameStateManager().persistReadAndGameData();
    }

    /// <summary>
    /// Counts up from chapter 1 while the next chapter's DLC key is unlocked, stopping at the first
    /// gap and checking at most ten keys, so the result is 1 to 11. With "2" and "3" unlocked but
    /// not "4" it returns 3; with "3" unlocked but not "2" it returns 1.
    /// </summary>
    public int GetHighestUnlockedChapter()
    {
        int highestUnlocked = 1;

        for (int i = 0; i < 10; i++)
        {
            if (isDLCUnlocked((highestUnlocked + 1).ToString()))
            {
                highestUnlocked = highestUnlocked + 1;
            }
            else
            {
                break;
            }
        }

        return highestUnlocked;
    }
}
