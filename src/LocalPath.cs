/*
 * Builds the app's storage folder paths from Unity's persistent data and temporary cache
 * directories. Each path is built on its first read and cached in a static field, so later reads
 * return the same string. Every path ends with "/", so callers can append file names directly.
 */
using UnityEngine;

/// <summary>
/// Local path.
/// </summary>
public sealed class LocalPath
{
	/// <summary>
	/// Each backing field stays null until its property is first read, and a null check (not an
	/// empty check) decides whether to build it.
	/// </summary>
	private static string _dataPath;
	private static string _gameStatePath;
	private static string _testRunPath;
	private static string _tempPath;
	private static string _analyticsPath;
	private static string _logPath;
	private static string _bannerPath;
	private static string _dlcPath;

	public static string DataPath {
		get {
			if (_dataPath == null) {
				_dataPath = Application.persistentDataPath + "/Data/";
			}
			return _dataPath;
		}
	}

	public static string GameStatePath {
		get {
			// The version is a folder level, so each save version gets its own directory, e.g.
			// persistentDataPath + "/State/3/" for version 3. The value is cached after the first
			// read.
			if (_gameStatePath == null) {
				// GameData.SAVE_DATA_VERSION indicates a change in game state 
				// and therefore requires game state reset
				_gameStatePath = Application.persistentDataPath + "/State/" + GameData.SAVE_DATA_VERSION + "/";
			}
			return _gameStatePath;
		}
	}

	public static string TestRunPath {
		get {
			// TestRun sits inside the versioned state folder, so it moves along with the save
			// version.
			if (_testRunPath == null) {
				// GameData.SAVE_DATA_VERSION indicates a change in game state 
				// and therefore requires game state reset
				_testRunPath = Application.persistentDataPath + "/State/" + GameData.SAVE_DATA_VERSION + "/TestRun/";
			}
			return _testRunPath;
		}
	}

	public static string TempPath {
		get {
			if (_tempPath == null) {
				// This is the only path under the temporary cache directory rather than persistent
				// data.
				_tempPath = Application.temporaryCachePath + "/Temp/";
			}
			return _tempPath;
		}
	}

	public static string AnalyticsPath {
		get {
			if (_analyticsPath == null) {
				_analyticsPath = Application.persistentDataPath + "/Analytics/";
			}
			return _analyticsPath;
		}
	}

	public static string LogPath {
		get {
			if (_logPath == null) {
				_logPath = Application.persistentDataPath + "/Log/";
			}
			return _logPath;
		}
	}

	public static string BannerPath {
		get {
			if (_bannerPath == null) {
				_bannerPath = Application.persistentDataPath + "/Banner/";
			}
			return _bannerPath;
		}
	}

	public static string DLCPath {
		get {
			if (_dlcPath == null) {
				_dlcPath = Application.persistentDataPath + "/DLC_Data/";
			}
			return _dlcPath;
		}
	}
}
