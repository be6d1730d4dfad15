/*
 * Automated test run that walks a tree of save points, each with two choices. SaveGame writes a
 * new slot and pushes a point whose two choice flags start at "0". GetChoice and UpdateChoice pick
 * and mark the untried choice on the top point. LoadGame unwinds points whose both flags are "1",
 * deletes their save files and reloads the deepest point still open. WriteQuestion and WriteEnding
 * record the answer path, ending and relationship values to a text file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using ObriTro;

public class TestService : CSingleton
{
    public bool onTest;

    /// <summary>
    /// Each entry is [slot, flag for choice 0, flag for choice 1]; "1" means that choice was taken.
    /// </summary>
    private Stack<List<string>> saveStack = new Stack<List<string>>();
    private bool newBranch = false;
    /// <summary>
    /// One digit per answer given since the start; LoadGame trims one digit per point it leaves.
    /// </summary>
    private string runRoute = string.Empty;
    private string relationshipString = string.Empty;
    
    private int saveCount;
    private int count;
    private int tabCount;

    List<RelationshipStatus> m_RelationshipStatus = new List<RelationshipStatus>();
    VNRelationshipChartData m_relationshipData = null;

    private bool firstSaveFlag;

    void Start()
    {
    }

    void Update()
    {
    }

    public int GetChoice()
    {
        // The first untried choice on the top point, e.g. ["3","1","0"] gives 1; 0 when both are
        // tried.
        var tempList = saveStack.Peek();

        for (int i = 1; i < tempList.Count; i++)
        {
            if (tempList[i] == "0")
                return i - 1;
        }
        return 0;
    }
	
    public void UpdateChoice(int choice_id)
    {
        var tempList = saveStack.Pop();

        // Choice ids map to list positions 1 and 2, after the slot.
        tempList[choice_id + 1] = "1";

        saveStack.Push(tempList);
    }

    public void SaveGame(string value)
    {
        string saveFolder = LocalPath.TestRunPath;

        // The test folder is wiped once per run, on the first save.
        if (Directory.Exists(saveFolder) && !firstSaveFlag)
        {
            Directory.Delete(saveFolder, true);
        }
        firstSaveFlag = true;

        // A slot already on disk is not saved again, so revisiting a point pushes no duplicate
        // entry; value must parse as an int.
        if (!ObriTroUtilities.CheckForExists(saveFolder, ObriTroUtilities.GameStateFileName() + int.Parse(value)))
        {
            GameUtility.GetGameStateManager().saveData(int.Parse(value));

            // Seconds since the Unix epoch, added to the stage title to name the save.
            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;

            GameUtility.GetGameData().setSaveData(
                int.Parse(value),
                GameUtility.GetGamePlayer().getStageTitle() + "_" + secondsSinceEpoch
            );
            List<string> tempList = new List<string>();
            tempList.Add(value);
            tempList.Add("0");
            tempList.Add("0");
            saveStack.Push(tempList);
        }
    }

    /// <summary>
    /// True when exactly two flags are "1", which for a three-entry point means both choices are
    /// done.
    /// </summary>
    public bool choiceChecker(List<string> tempList)
    {
        int count = 0;

        for(int i = 1; i < tempList.Count; i++)
        {
            if (tempList[i] == "1")
                count++;
        }
        

        if(count == 2)
            return true;

        return false;
    }

    public void LoadGame()
    {
        string saveFolder = LocalPath.TestRunPath;

        if (saveStack.Count == 0)
        {
            Debug.LogError("!TEST RUN END!");        
            return;
        }
        // Drops the last answer digit, the one chosen at the point being returned to.
        runRoute = runRoute.Remove(runRoute.Length - 1);

        var tempList = saveStack.Pop();

        // Exhausted points are deleted from disk so that SaveGame can write that slot again later.
        // An exhausted bottom point means the whole tree is explored and the run ends.
        while (choiceChecker(tempList))
        {
            File.Delete(saveFolder + ObriTroUtilities.GameStateFileName() + tempList[0]);
            if (saveStack.Count == 0)
            {
                Debug.LogError("!TEST RUN END!");
                return;
            }
            tempList = saveStack.Pop();
            runRoute = runRoute.Remove(runRoute.Length - 1);
        }
        newBranch = false;

        if (ObriTroUtilities.CheckForExists(saveFolder, ObriTroUtilities.GameStateFileName() + tempList[0]))
        {
            // Loads the slot of the deepest point with a choice left, then reopens the VN scene in
            // loading mode.
            ObriTro.GameLoader.Instance.LoadGame(int.Parse(tempList[0]));

            GameUtility.GetGamePlayer().isLoadGame = true;

            Service.Get<SceneService>().VNSceneScreen(true);
        }
        else
        {
            Debug.LogError("ERROR");
        }
        // Pushed back so GetChoice and UpdateChoice act on this point next.
        saveStack.Push(tempList);
    }

    public void WriteQuestion(int answer)
    {
        // Appends the answer as digits to the route.
        runRoute += answer;
    }

    public void WriteEnding(string chapterName, string ending)
    {
        relationshipString = string.Empty;
        // Maps a chapter name to index 0–6; an unknown name leaves the relationship text empty.
        switch (chapterName)
        {
            case "Isabella":
                GetRelationShipString(0);
                break;
            case "Hannah":
                GetRelationShipString(1);
                break;
            case "Zachary":
                GetRelationShipString(2);
                break;
            case "Marianne":
                GetRelationShipString(3);
                break;
            case "Rebecca":
                GetRelationShipString(4);
                break;
            case "Ashton":
                GetRelationShipString(5);
                break;
            case "Luke":
                GetRelationShipString(6);
                break;
        }

        StreamWriter writer;

        // Writes only on every second call (count 1, 3, …), as one line of route, ending and
        // relationship values.
        if (count % 2 != 0)
        {
            if (File.Exists("E:/Desktop/Q&A.txt"))
            {
                File.AppendAllText("E:/Desktop/Q&A.txt", runRoute + " " + ending + " " + relationshipString + Environment.NewLine);
            }
            else
            {
                writer = new StreamWriter("E:/Desktop/Q&A.txt", true);
                writer.WriteLine(runRoute + " " + ending + " " + relationshipString);
                writer.Close();
            }
        }
        count++;
    }

    void GetRelationShipString(int currentChapter)
    {
        m_relationshipData = GameUtility.GetRelationshipData();

        ParseXMLDataToList();
        RefreshBars(currentChapter);
    }

    void RefreshBars(int currentChapter)
    {
        int meterIndex = 0;

        // Seven chapters; each chapter's meters cover the six others, so meterIndex runs 0 to 5 while i
        // skips the current chapter.
        for(int i = 0; i < 7; i++)
        {
            if (i != currentChapter) {
                RelationshipMeter meter = m_RelationshipStatus[currentChapter].m_RelationshipMeters[meterIndex];
                // Normalised by the meter's maximum, e.g. variable 30 with max 100 gives 0.3.
                float currentValue = (float)(GameUtility.GetGamePlayer().getPlayerVNVariable(meter.m_Variable)) / meter.m_MaxValue;

                relationshipString += meter.m_WhoseRelationship + " " + currentValue + " ";
                meterIndex++;
            }
        }
    }

    void ParseXMLDataToList()
    {
        string mainChar = "none";

        int idx = 0;
        int idy = 0;

        for (int i = 0; i < m_relationshipData.relationshipstatus.Length; i++)
        {
            VNRelationshipStatus meter = m_relationshipData.relationshipstatus[i];
            // A new group starts whenever main changes, so entries for one character must be
            // consecutive; idx counts groups, and idy restarts at 0 in each.
            if (meter.main != mainChar)
            {
                m_RelationshipStatus.Add(new RelationshipStatus(idx++, meter.main, new List<RelationshipMeter>()));
                mainChar = meter.main;
                idy = 0;
            }

            m_RelationshipStatus[idx - 1].m_RelationshipMeters.Add(new RelationshipMeter(idy++, meter.name, meter.initialvalue, meter.maxvalue, meter.variable));
            
        }
    }
}
