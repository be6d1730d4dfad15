/*
 * Static entry points shared across the game: getters that reach the GameLoader singleton for the
 * player, game data and content tables, plus two small text parsers for story scripts.
 * parseAndCheckCondition evaluates a comparison such as "trust > 4" against player variables, and
 * ParseAndSetValues applies assignments such as "trust + 2" through
 * GamePlayer.setPlayerVNVariable. generateParallelTaskList splits a task list into ParallelTasks
 * groups of a fixed size.
 */
using ObriTro;
using UnityEngine;
using System.Collections.Generic;

public class GameUtility {

	public static void InitializeGameServices(){
		Service.Init ();
	}

    /// <summary>
    /// The cast assumes the state manager's player is a GamePlayer; any other player type throws
    /// InvalidCastException.
    /// </summary>
    public static GamePlayer GetGamePlayer()
    {
        return (GamePlayer)GameLoader.Instance.GameStateManager.GamePlayer;
    }

    public static GameData GetGameData()
    {
        return GameLoader.Instance.GameStateManager.GetGameData;
    }

    public static VNAchievementsData GetAchivementsData()
    {
        return GameLoader.Instance.AchivementsData;
    }

    public static VNRelationshipChartData GetRelationshipData()
    {
        return GameLoader.Instance.RelationshipData;
    }

    public static VNGalleryData GetGalleryData()
    {
        return GameLoader.Instance.GalleryData;
    }

    public static VNMusicData GetMusicData()
    {
        return GameLoader.Instance.MusicData;
    }

    public static VNEndingsData GetEndingsData()
    {
        return GameLoader.Instance.EndingsData;
    }

    public static VNJournalData GetJournalData()
    {
        return GameLoader.Instance.JournalData;
    }

    public static VNCreditsData GetCreditsData ()
    {
        return GameLoader.Instance.CreditsData;
    }

    public static Dictionary<string, bool> GetRelationshipDataVariables ()
    {
        return GameLoader.Instance.RelationshipDataVariables;
    }

    public static VNBranchTreeData GetBranchTreeData (int chapter)
    {
        return GameLoader.Instance.getBranchTreeData(chapter);
    }

    public static GameStateManager GetGameStateManager ()
    {
        return GameLoader.Instance.GameStateManager;
    }

    /// <summary>
    /// Splits the string at the first '=', '&gt;' or '&lt;': characters before it form the variable
    /// name, all characters after it the value, and spaces are dropped. A value that isn't an
    /// integer is read as another variable's name. Example: "trust &gt; 4" compares trust with 4,
    /// while "a = b" compares variable a with variable b. An empty name, no operator or an empty
    /// value logs an error and returns false.
    /// </summary>
    public static bool parseAndCheckCondition(string conditionString)
    {

		string conditionVarName = string.Empty;
		int operatorCode = -1;
		string conditionValues = string.Empty;
		int compareValue = 0;
		bool isVarName = true;

        for (int i = 0; i < conditionString.Length; ++i)
        {
			char currentChar = conditionString [i];

			//ignore whitespace
			if (currentChar == ' ')
				continue;

			if (isVarName) {
				//Detect Operator and assign name
				if ((operatorCode = getCharOperatorValue(currentChar)) == -1) {
					conditionVarName += currentChar;
				} else {
					isVarName = false;
				}
			} else {
				//append value
				conditionValues += currentChar;
			}

        }

		// ERROR HANDLING
		if (string.IsNullOrEmpty (conditionVarName)) {
			D.Error ("NO VARIABLE NAME IN CONDITION!");
			return false;
		}
		if (operatorCode == -1) {
			D.Error ("NO VALID OPERATOR FOUND!");
			return false;
		}
		if (string.IsNullOrEmpty (conditionValues)) {
			D.Error ("NO OPERATOR VALUE IN CONDITION!");
			return false;
		}

		//If its not int, may be a player variable
		if (!int.TryParse(conditionValues, out compareValue)) {
			D.Log ("Operator Value not Int, Proceed to checking as variable: "+conditionValues);
			compareValue = GameUtility.GetGamePlayer().getPlayerVNVariable(conditionValues);
		}

		float currentConditionVarValue = GameUtility.GetGamePlayer ().getPlayerVNVariable (conditionVarName);

		// 0 is equality, 1 greater than and 2 less than, as mapped by getCharOperatorValue.
		switch(operatorCode){
		case 0:
			if(currentConditionVarValue == compareValue) return true;
			break;
		case 1:
			if(currentConditionVarValue > compareValue) return true;
			break;
		case 2:
			if (currentConditionVarValue < compareValue)	return true;
			break;
		}

		return false;
    }

	private static int getCharOperatorValue(char currentChar){
		
		int value = -1;
		
		if (currentChar == '>') {
			value = 1;
		} else if (currentChar == '<') {
			value = 2;
		} else if (currentChar == '=') {
			value = 0;
		}
		return value;
	}
    
    /// <summary>
    /// Packs tasks into ParallelTasks groups of parallelTaskCnt, the last holding the remainder;
    /// parallelTaskCnt must be positive since it is used as a modulus. Example: 5 tasks with a
    /// count of 2 close groups at i = 1, 3 and 4, giving [0,1], [2,3], [4]. A null or empty list
    /// gives an empty result.
    /// </summary>
    public static List <Task> generateParallelTaskList(MonoBehaviour mono, List <Task> taskList, int parallelTaskCnt)
    {
        List <Task> parallelTasks = new List<Task>();
        ParallelTasks group = new ParallelTasks(mono);

        if (taskList == null)
        {
            return parallelTasks;
        }

        for (int i = 0; i < taskList.Count; ++i)
        {
            Task task = taskList[i];
            group.addTask(task);
            if (i % parallelTaskCnt == parallelTaskCnt - 1 || i == taskList.Count - 1)
            {
                parallelTasks.Add(group);
                group = new ParallelTasks(mono);
            }
        }
        return parallelTasks;
    }
    
    /// <summary>
    /// Applies each entry as name, operator, integer amount: '=' sets, '+' adds to and '-'
    /// subtracts from the current value. Parsing stops at the first operator, so later sign
    /// characters become part of the amount: "x=-5" sets x to -5. The first bad entry logs an error
    /// and returns false, leaving earlier entries applied. _isFromLoading is passed through to
    /// suppress relationship notices.
    /// </summary>
    public static bool ParseAndSetValues(List<string> value, bool _isFromLoading = false)
    {
		string variableName = string.Empty;
		int opSelector = -1;
		int amount = -1;
		string amountText = string.Empty;
		int parsedAmount = 0;
		bool setName = true;

		for (int i = 0; i < value.Count; ++i)
        {
			// Reset for each entry so nothing from the previous string carries into this one.
			variableName = string.Empty;
			opSelector = -1;
			amount = -1;
			amountText = string.Empty;
			parsedAmount = 0;
			setName = true;

            for (int j = 0; j < value[i].Length; ++j)
            {

                char currentChar = value[i][j];

				//ignore whitespace
				if (currentChar == ' ')
					continue;
               
				if (setName) {

					//Detect Operator and assign name
					if ((opSelector = getCharValue(currentChar)) == -1) {
						variableName += currentChar;
					} else {
						setName = false;
					}

				} else {
					//append value
					amountText += currentChar;
				}
            }
			 
			// ERROR HANDLING
			if (string.IsNullOrEmpty (variableName)) {
				D.Error ("NO VARIABLE NAME IN CONDITION!");
				return false;
			}
			if (opSelector == -1) {
				D.Error ("NO VALID OPERATOR FOUND!");
				return false;
			}
			if (!int.TryParse (amountText, out parsedAmount)) {
				D.Error ("OPERATOR VALUE IS INVALID NUMBER!");
				return false;
			}

			amount = int.Parse (amountText);
			
			switch(opSelector){
                case 0:
                    int currValue = GameUtility.GetGamePlayer().getPlayerVNVariable(variableName);
                    GameUtility.GetGamePlayer().setPlayerVNVariable(variableName, currValue - amount, false, _isFromLoading);
				    break;
                case 1:
                    GameUtility.GetGamePlayer().setPlayerVNVariable(variableName, amount, false, _isFromLoading);
				    break;
                case 2:
                    int currValue2 = GameUtility.GetGamePlayer().getPlayerVNVariable(variableName);
                    GameUtility.GetGamePlayer().setPlayerVNVariable(variableName, currValue2 + amount, false, _isFromLoading);
				    break;
            }
        }
		        
        return true;
    }

	/// <summary>
	/// Codes match the switch in ParseAndSetValues: 0 subtracts, 1 sets, 2 adds.
	/// </summary>
	private static int getCharValue(char currentChar){

		int value = -1;

		if (currentChar == '=') {
			value = 1;
		} else if (currentChar == '+') {
			value = 2;
		} else if (currentChar == '-') {
			value = 0;
		}
		return value;
	}
}
