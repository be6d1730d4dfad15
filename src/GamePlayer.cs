/*
 * Holds one player's saveable story progress on top of the Player base: story variables and a
 * snapshot of them, unlocked branch-tree nodes per chapter, journal entries with their "new"
 * flags, relationship "new" flags, and a free-form two-level extra-info store. ToDict and FromDict
 * move these sections to and from a save dictionary, and most mutators set the dirty flag so the
 * change can be saved. Either RunDefaultStateScript or a FromDict that supplies the sections must
 * run before most accessors, since they use the dictionaries without null checks. Story scripts
 * reach the variables through GameUtility's condition and assignment parsers.
 */
using ObriTro;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text.RegularExpressions;

public class GamePlayer : Player
{
    private string stageTitle;
    public VNManager m_vnManager;
    public VNUIManager m_vnuiManager;
    public bool isLoadGame;

    /// <summary>
    /// Highest chapter unlocked so far for each screen; the unlock methods only ever raise these
    /// values.
    /// </summary>
    private int unlockedRelationshipChapter;
    private int unlockedbranchTreeChapter;

    private Dictionary<string, object> player_extra_info;
    /// <summary>
    /// Story variables keyed by name; values are stored as boxed ints and read back with an int
    /// cast.
    /// </summary>
    private Dictionary<string, object> player_vn_variables;
    private Dictionary<string, object> player_vn_variables_cached;
    private Dictionary<string, object> player_m_state;
    private Dictionary<string, object> player_ui_state;
    private Dictionary<string, object> player_saveload_menu;
    private Dictionary<string, object> player_branchtree_state;
    private Dictionary<string, object> player_relationship_new;
    private Dictionary<string, object> player_journal_data;
    private Dictionary<string, object> player_journal_new;
    private Dictionary<string, object> other_data;

    private string saveVersion;


    /// <summary>
    /// Builds the save dictionary with the base fields first, then each section that is non-null,
    /// so a null section is left out rather than saved as null. Dictionary.Add throws if the base
    /// dictionary already holds one of these keys.
    /// </summary>
    public override Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = base.ToDict();

        if (player_extra_info != null)
        {
            dict.Add("player_extra_info", player_extra_info);
        }

        if (player_vn_variables != null)
        {
            dict.Add("player_vn_variables", player_vn_variables);
        }

		if (player_vn_variables_cached != null) {
			dict.Add("player_vn_variables_cached", player_vn_variables_cached);
		}

        // VN state is taken fresh from m_vnManager on every save, so m_vnManager must be assigned
        // by then.
        player_m_state = m_vnManager.ToDict ();
        if (player_m_state != null) {
          dict.Add ("player_m_state", player_m_state);
        }


        if (player_branchtree_state != null)
        {
            dict.Add("player_branchtree_state", player_branchtree_state);
        }
        if (player_relationship_new != null)
        {
            dict.Add("player_relationship_new", player_relationship_new);
        }

        if (player_journal_data != null)
        {
            dict.Add("player_journal_data", player_journal_data);
        }

        if (player_journal_new != null)
        {
            dict.Add("player_journal_new", player_journal_new);
        }

        dict.Add("unlockedRelationshipChapter", unlockedRelationshipChapter);
        dict.Add("unlockedbranchTreeChapter", unlockedbranchTreeChapter);
        // The version string comes from the current GameData constants, not from the saveVersion
        // read in FromDict.
        dict.Add("saveVersion", GameData.GAME_VERSION+"_"+GameData.BUILD_TYPE);

        return dict;
    }

    /// <summary>
    /// Restores every section that ToDict writes, after the base fields; what a missing key yields
    /// depends on DictionaryExtended.Get.
    /// </summary>
    public override void FromDict(DictionaryExtended info)
    {
        base.FromDict(info);

        saveVersion = info.Get<string>("saveVersion");

        player_extra_info = info.Get<Dictionary<string, object>>("player_extra_info");
        player_vn_variables = info.Get<Dictionary<string, object>>("player_vn_variables");
        player_vn_variables_cached = info.Get<Dictionary<string, object>>("player_vn_variables_cached");
        player_m_state = info.Get<Dictionary<string, object>>("player_m_state");
        player_branchtree_state = info.Get<Dictionary<string, object>>("player_branchtree_state");
        player_relationship_new = info.Get<Dictionary<string, object>>("player_relationship_new");
        player_journal_data = info.Get<Dictionary<string, object>> ("player_journal_data");

        player_journal_new = info.Get<Dictionary<string, object>> ("player_journal_new");

        unlockedRelationshipChapter = info.Get<int>("unlockedRelationshipChapter");
        unlockedbranchTreeChapter = info.Get<int>("unlockedbranchTreeChapter");
    }
    
	/// <summary>
	/// Returns the VN state as last set by ToDict or FromDict.
	/// </summary>
	public Dictionary<string, object> getVNState(){
		return player_m_state;
	}

    /// <summary>
    /// Stores data under player_extra_info[mainKey][subKey], creating the store and the inner
    /// dictionary on first use and overwriting an existing subKey entry. Example:
    /// SaveExtraInfo("a", "b", d) called twice leaves one entry holding the second d.
    /// </summary>
    public void SaveExtraInfo(string mainKey, string subKey, Dictionary<string, object> data)
    {
        if (player_extra_info == null)
        {
            player_extra_info = new Dictionary<string, object>();
        }

        Dictionary<string, object> mainDict = null;

        if (!player_extra_info.ContainsKey(mainKey))
        {
            mainDict = new Dictionary<string, object>();
            player_extra_info.Add(mainKey, mainDict);
        }
        else
        {
            // An existing mainKey entry is expected to be a Dictionary<string, object>; any other
            // value gives null here.
            mainDict = player_extra_info[mainKey] as Dictionary<string, object>;
        }

        if (mainDict.ContainsKey(subKey))
        {
            mainDict[subKey] = data;
        }
        else
        {
            mainDict.Add(subKey, data);
        }

        IsDirty = true;
    }

    /// <summary>
    /// Returns null when the store, mainKey or subKey is absent, or when a stored value is not a
    /// Dictionary&lt;string, object&gt;.
    /// </summary>
    public Dictionary<string, object> GetExtraInfo(string mainKey, string subKey)
    {
        Dictionary<string, object> result = null;

        if (player_extra_info != null && player_extra_info.ContainsKey(mainKey))
        {
            Dictionary<string, object> subDict = player_extra_info[mainKey] as Dictionary<string, object>;
            if (subDict != null)
            {
                if (subDict.ContainsKey(subKey))
                {
                    result = subDict[subKey] as Dictionary<string, object>;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// With no subKey the whole mainKey entry is dropped; otherwise only that subKey. Returns true
    /// only when something was removed.
    /// </summary>
    public bool ClearExtraInfo(string mainKey, string subKey = null)
    {
        bool result = false; 

        if (player_extra_info != null && player_extra_info.ContainsKey(mainKey))
        {
            if (subKey == null)
            {
                player_extra_info.Remove(mainKey);
                result = true;
            }
            else
            {
                Dictionary<string, object> subDict = player_extra_info[mainKey] as Dictionary<string, object>;
                if (subDict.ContainsKey(subKey))
                {
                    subDict.Remove(subKey);
                    result = true;
                }
            }
        }

        return result;
    }

    public void setStageTitle(string name)
    {
        stageTitle = name;
    }

    public string getStageTitle()
    {
        return stageTitle;
    }

    /// <summary>
    /// Resolves a variable from one of three places: one special key is read from PlayerPrefs under
    /// the version prefix, keys starting with "gameData" come from the shared GameData, and all
    /// others come from this player's own variables, where an unknown key reads as 0.
    /// </summary>
    public int getPlayerVNVariable(string key)
    {
        if (key == "VN_VAR_SKIP_QUICKTIME")
        {
            return PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime");
        }

        Regex regex = new Regex("^gameData");
        if (regex.IsMatch(key))
        {
            return GameUtility.GetGameData().getGameVNVariable(key);
        }

        //If key is not in the GamePlayer store variables (all local variables)
        if (player_vn_variables == null || !player_vn_variables.ContainsKey(key))
        {
            return 0;
        }
        return (int)player_vn_variables[key];
    }

    /// <summary>
    /// The value is always written to the local store first, so player_vn_variables must exist.
    /// Keys starting with "gameData" are then forwarded to GameData and return without marking
    /// dirty.
    /// </summary>
    public void setPlayerVNVariable(string key, int value, bool isInit = false, bool isFromLoading = false)
    {
        player_vn_variables[key] = value;

        Regex regex = new Regex("^gameData");
        if (regex.IsMatch(key))
        {
            GameUtility.GetGameData().setGameVNVariable(key, value);
            return;
        }

        // A relationship-chart variable set during play is flagged new and the VNManager is told
        // at once; isInit or isFromLoading suppress this so initial or replayed assignments raise
        // no notice.
        if (GameUtility.GetRelationshipDataVariables().ContainsKey(key) && !isInit && !isFromLoading)
        {
            player_relationship_new[key] = true;
            VNManager.Instance.NewRelationshipFound();
        }
        
        is_dirty = true;
    }

    /// <summary>
    /// True while any relationship flag is still set to true.
    /// </summary>
    public bool CheckIfNewRelationshipFound()
    {
        return player_relationship_new.ContainsValue(true);
    }

    /// <summary>
    /// Reading the flag consumes it: Remove returns true only if the key was flagged, so a later
    /// call for the same key returns false.
    /// </summary>
    public bool isNewPlayerRelationship(string key)
    {
        is_dirty = true;
        return player_relationship_new.Remove(key);
    }



    #region BranchTree
    /// <summary>
    /// chapter must be a decimal integer string, since int.Parse throws otherwise. Nodes are kept
    /// as player_branchtree_state[chapter][id] = true. Example: unlocking ("3", "12") while the
    /// highest chapter is 1 raises it to 3 and adds key "12" under "3".
    /// </summary>
    public void unlockBranchTreeNode(string chapter, string id)
    {
        int chapterUnlocked = int.Parse(chapter);
        if (chapterUnlocked > unlockedbranchTreeChapter)
        {
            unlockedbranchTreeChapter = chapterUnlocked;
        }

        Dictionary<string, object> currentUnlockedChapter = new Dictionary<string, object>();
        if (player_branchtree_state.ContainsKey(chapter))
        {
            currentUnlockedChapter = player_branchtree_state[chapter] as Dictionary<string, object>;
            player_branchtree_state[chapter] = currentUnlockedChapter;
        }
        else
        {
            player_branchtree_state.Add(chapter, currentUnlockedChapter);
        }
        currentUnlockedChapter[id] = true;

        is_dirty = true;
    }

    /// <summary>
    /// Turns a chapter's unlocked node ids back into ints, so every stored id must parse as an int;
    /// a chapter with no unlocks gives an empty list.
    /// </summary>
    public List<int> getPlayerBranchTreeList(string chapter)
    {
        if (player_branchtree_state.ContainsKey(chapter))
        {
            //We need to return a list of all Unlocked String ids
			return (player_branchtree_state[chapter] as Dictionary<string, object>).Keys.ToList().Select(
                s => int.Parse(s)).ToList();
        }
        return new List<int>();
    }
    #endregion

    /// <summary>
    /// Snapshots the variables into a new dictionary, so later changes to player_vn_variables don't
    /// alter it. useCachedVNVariables restores a fresh copy in the same way, so one snapshot can be
    /// restored more than once; it needs a snapshot from here or from FromDict.
    /// </summary>
    public void cacheVNVariables(){
        player_vn_variables_cached = new Dictionary<string, object>(player_vn_variables);
        is_dirty = true;
    }
    
    public void useCachedVNVariables(){
        player_vn_variables = new Dictionary<string, object>(player_vn_variables_cached);
    }

    /// <summary>
    /// Only raises the unlocked chapter; a lower or equal chapter changes nothing and does not mark
    /// dirty.
    /// </summary>
    public void unlockRelationship(int chapter)
    {
        if (chapter > unlockedRelationshipChapter)
        {
            unlockedRelationshipChapter = chapter;
            IsDirty = true;
        }
    }
    public int getUnlockedRelationship()
    {
        return unlockedRelationshipChapter;
    }
    public int getUnlockedBranchTree()
    {
        return unlockedbranchTreeChapter;
    }

    /// <summary>
    /// Sections are stored under the enum value plus one, as a string: a tab with value 0 reads key
    /// "1". A section with no entries gives an empty list.
    /// </summary>
    public IList<int> getUnlockedJournalData(JournalSections tab)
    {
        if (!player_journal_data.ContainsKey(((int)tab + 1).ToString()))
        {
            return new List<int>();
        }

        return player_journal_data[((int)tab + 1).ToString()] as IList<int>;
    }

    /// <summary>
    /// journalSection here is the stored key number itself, matching getUnlockedJournalData's tab
    /// value plus one. The existing list is copied with ToList and stored back so the entry is a
    /// List&lt;int&gt; that can be added to. An id already present is ignored, so it is neither
    /// added twice nor flagged new again.
    /// </summary>
    public void unlockJournalData(int id, int journalSection)
    {
        IList<int> currentUnlockedJournalSection = new List<int>();

        if (player_journal_data.ContainsKey(journalSection.ToString()))
        {
            currentUnlockedJournalSection = (player_journal_data[journalSection.ToString()] as IList<int>).ToList();
            player_journal_data[journalSection.ToString()] = currentUnlockedJournalSection;
        }
        else
        {
            player_journal_data.Add(journalSection.ToString(), currentUnlockedJournalSection);
        }

        if (!currentUnlockedJournalSection.Contains(id))
        {
            currentUnlockedJournalSection.Add(id);

            string parsedID = ParseJournalNewKey(id, journalSection);

            // The flag is only ever added here, never set back to true, so an entry already marked
            // seen stays seen.
            if (!player_journal_new.ContainsKey(parsedID))
            {
                player_journal_new.Add(parsedID, true);
            }
        }
    }

    /// <summary>
    /// True if any journal entry is still flagged new, skipping keys whose second character has the
    /// value 50.
    /// </summary>
    public bool CheckIfNewJournalFound()
    {
        foreach(KeyValuePair <string,object> pair in player_journal_new)
        {
            if ((bool)pair.Value && pair.Key[1] != 50)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsJournalEntryNew(int id, int journalSection)
    {
        string key = ParseJournalNewKey(id, journalSection);
        return (player_journal_new.ContainsKey(key) && (bool)player_journal_new[key]);
    }

    /// <summary>
    /// Keeps the key with false rather than removing it, so IsJournalEntryNew returns false and
    /// unlockJournalData won't flag it again.
    /// </summary>
    public void SetNewJournalEntryAsSeen(int id, int journalSection)
    {
        is_dirty = true;

        string key = ParseJournalNewKey(id, journalSection);
        if(player_journal_new.ContainsKey(key))
        {
            player_journal_new[key] = false;
        }
    }

    /// <summary>
    /// Builds the player_journal_new key: the section left-padded to two digits and the id to
    /// three. Example: id 7 in section 3 gives "03" + "007" = "03007"; id 1234 gets no padding,
    /// giving "031234".
    /// </summary>
    string ParseJournalNewKey (int id, int journalSection)
    {
        string journalSectionStr  = journalSection.ToString ();

        if (journalSectionStr.Length < 2)
        {
            journalSectionStr = "0" + journalSectionStr;
        }

        string idStr = string.Empty;
        for (int i = 3; i > id.ToString().Length; --i)
        {
            idStr += "0";
        }
        idStr += id.ToString();

        return journalSectionStr + idStr;
    }

    /// <summary>
    /// Reverses ParseJournalNewKey: the first two characters are the section and the rest is the
    /// id.
    /// </summary>
    int ParseBackJournalSection (string key)
    {
        string journalSectionStr = key.Substring (0, 2);
        return int.Parse (journalSectionStr);
    }

    int ParseBackID (string key)
    {
        string idStr = key.Substring (2);
        return int.Parse (idStr);
    }

	/// <summary>
	/// Sets up a fresh game: both unlocked chapters at 1 and the variable, branch-tree,
	/// relationship and journal stores empty. Extra info and the cached snapshot are left as they
	/// were.
	/// </summary>
	public void RunDefaultStateScript(){
		unlockedRelationshipChapter = 1;
		unlockedbranchTreeChapter = 1;
		
		player_vn_variables = new Dictionary<string, object>();
		player_branchtree_state = new Dictionary<string, object>();
		player_relationship_new = new Dictionary<string, object>();
		player_journal_data = new Dictionary<string, object>();
		player_journal_new = new Dictionary<string, object>();
	}
}
