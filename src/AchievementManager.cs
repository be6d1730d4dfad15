/*
 * Static checks that each award one achievement when the saved game data meets its condition. Each
 * check returns false when its achievement is already unlocked or the condition fails. On success
 * it marks the ID claimed in game data, shows a four-second toast with a fixed icon path, logs,
 * and returns true, so the result (named needsReload in most checks) means an achievement was just
 * claimed. All state is read from and written to GameUtility's game and achievement data.
 */
using UnityEngine;

public class AchievementManager
{

	public AchievementManager ()
	{
	}

	/// <summary>
	/// Maps chapter strings "1" to "7" to an achievement ID and a chapter number; any other string,
	/// null included, reaches the default case and returns false without touching game data.
	/// </summary>
	public static bool CheckAchievementChapterComplete(string chapter){
		string achievementID = "";
		int chapterNumber = -1;
		switch (chapter) {
		case "1":
			achievementID = "18";
			chapterNumber = 1;
			break;
		case "2":
			achievementID = "32";
			chapterNumber = 2;
			break;
		case "3":
			achievementID = "50";
			chapterNumber = 3;
			break;
		case "4":
			achievementID = "66";
			chapterNumber = 4;
			break;
		case "5":
			achievementID = "88";
			chapterNumber = 5;
			break;
		case "6":
			achievementID = "121";
			chapterNumber = 6;
			break;
		case "7":
			achievementID = "147";
			chapterNumber = 7;
			break;
		default:
			D.Log ("Chapter: " + chapter + " does not have this achievement.");
			return false;
		}
		D.Log("Checking Achievement: Chapter " + chapter + ": Complete");
		// An already claimed achievement returns false so its toast is never shown twice.
		if (GameUtility.GetGameData ().isAchivementUnlocked (achievementID)) {
			return false;
		}
			
		VNBranchTreeData branchTreeData = GameUtility.GetBranchTreeData (chapterNumber);
		if (branchTreeData == null) {
			D.Log ("Chapter " + chapterNumber + " Branch Tree Data is null. Unable to check achievement.");
			return false;
		}

		// Every node must be unlocked except those whose TextValue is "-", which are skipped; the
		// first locked node ends the check, and an empty nodes array claims the achievement at
		// once.
		for (int i = 0; i < branchTreeData.nodes.Length; i++) {
			if (branchTreeData.nodes [i].TextValue != "-") {
				// Icons are looked up by the chapter string and the node id as a string, e.g.
				// chapter "3" with id 12 checks ("3", "12").
				if (!GameUtility.GetGameData ().isBranchTreeIconUnlocked (chapter, branchTreeData.nodes [i].id + "")) {
					D.Log ("Locked branch node, Chapter: " + chapter + " id: " + branchTreeData.nodes [i].id);
					return false;
				}
			}
		}


		GameUtility.GetGameData ().setAchivementClaimed (achievementID);
		VNToastScript.m_VNToastController.InitiateNewNotification ("Achievement Unlocked: Chapter " + chapter + ": Complete", "GameNotification/Circle_Achievement", 4f);
		D.Log( "Achievement Unlocked: Chapter " + chapter + ": Complete");
		return true;
	}



	public static bool CheckAchievementMemoryCollector () {
		int numberOfMemoryFragmentsUnlocked = 0;
		bool needsReload = false;
		// Checks fragments 1 to 8, each under a path that repeats its number, e.g. i = 2 checks
		// "CGChapter3/CGMemoryFragment3"; any four of the eight are enough.
		for (int i = 0; i < 8; i++) {
			if (GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter" + (i + 1) + "/CGMemoryFragment" + (i + 1))) {
				numberOfMemoryFragmentsUnlocked += 1;
			}
		}

		//Achievement Number 67
		if (numberOfMemoryFragmentsUnlocked >= 4 && !GameUtility.GetGameData().isAchivementUnlocked("67")) {
			GameUtility.GetGameData().setAchivementClaimed("67");
			needsReload = true;

			// The achievement list is indexed by the numeric ID, so entry 67 supplies the toast
			// name.
			VNToastScript.m_VNToastController.InitiateNewNotification("Achievement Unlocked: " + GameUtility.GetAchivementsData().achievements[67].name, "GameNotification/Circle_Achievement", 4f);
			D.Log( "Achievement Unlocked: " + GameUtility.GetAchivementsData().achievements[67].name);
		}
		return needsReload;
	}

	public static bool CheckAchievementDaredevil () {
		bool needsReload = false;
		if (GameUtility.GetGameData().isAchivementUnlocked("68")) {
			return needsReload; //Already cleared
		}
		int numberOfQTEPasses = 0;
		// Flags gameDataQuickTimeEvent1 to gameDataQuickTimeEvent10 count only when exactly 1; any
		// four of the ten claim the achievement.
		for (int i = 1; i <= 10; i++) {
			if (GameUtility.GetGameData().getGameVNVariable("gameDataQuickTimeEvent" + i) == 1) {
				numberOfQTEPasses += 1;
			}
		}

		//Achievement Number 68
		if (numberOfQTEPasses >= 4) {
			GameUtility.GetGameData().setAchivementClaimed("68");
			needsReload = true;

			VNToastScript.m_VNToastController.InitiateNewNotification("Achievement Unlocked: " + GameUtility.GetAchivementsData().achievements[68].name, "GameNotification/Circle_Achievement", 4f);
			D.Log( "Achievement Unlocked: " + GameUtility.GetAchivementsData().achievements[68].name);
		}

		return needsReload;
	}

	public static bool CheckAchievementQTE () {
		int qteDifficulty = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty");

		// A missing PlayerPrefs key reads as 0, so only a stored difficulty of 1 selects ID 118
		// and every other value selects 119.
		int achievementNumber = qteDifficulty != 1 ? 119 : 118;

		bool needsReload = false;
		if (GameUtility.GetGameData ().isAchivementUnlocked (achievementNumber + "")) {
			return needsReload; //Already cleared
		}
		int numberOfQTECompleted = 0;
		for (int i = 1; i <= 8; i++) {
			// Keys join the event number and the difficulty, e.g. event 5 at difficulty 1 is
			// "5QTE-1"; seven of the eight at the current difficulty are needed.
			if (GameUtility.GetGameData ().isQTECompleted (i + "QTE-" + qteDifficulty)) {
				numberOfQTECompleted += 1;
			}
		}

		if (numberOfQTECompleted >= 7) {
			GameUtility.GetGameData ().setAchivementClaimed (achievementNumber + "");
			needsReload = true;

			VNToastScript.m_VNToastController.InitiateNewNotification ("Achievement Unlocked: " + GameUtility.GetAchivementsData ().achievements [achievementNumber].name, "GameNotification/Circle_Achievement", 4f);
			D.Log( "Achievement Unlocked: " + GameUtility.GetAchivementsData ().achievements [achievementNumber].name);
		}

		return needsReload;
	}

	public static bool CheckAchievementAllUnlocked(){
		bool needsReload = false;

		if (GameUtility.GetGameData ().isAchivementUnlocked ("169")) {
			return needsReload; //Already cleared
		}

		int numberOfAchievementsUnlocked = 0;
		for (int i = 0; i < GameUtility.GetAchivementsData().achievements.Length; i++) {
			if (GameUtility.GetGameData ().isAchivementUnlocked (i + "")) {
				numberOfAchievementsUnlocked += 1;
			}
		}

		// Counts IDs 0 to Length - 1. Because 169 is known to be locked here, when it lies in that
		// range the count can reach at most Length - 1, so meeting this threshold means every
		// other ID is unlocked.
		if (numberOfAchievementsUnlocked >= GameUtility.GetAchivementsData().achievements.Length - 1) {
			GameUtility.GetGameData().setAchivementClaimed("169");
			needsReload = true;
			VNToastScript.m_VNToastController.InitiateNewNotification ("Achievement Unlocked: " + GameUtility.GetAchivementsData ().achievements [169].name, "GameNotification/Circle_Achievement", 4f);
			D.Log( "Achievement Unlocked: " + GameUtility.GetAchivementsData ().achievements [169].name);
		}

		return needsReload;
	}
}
