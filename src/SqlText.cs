/*
 * Loads localized strings from the SQLite table localized_texts, which has one column per language
 * code, and caches each string with the GameObjects that asked for it. ConfigureDb must run first
 * to open the database and clear the caches; LoadSqlText then answers from the cache or queries
 * the column named by s_langEnum. Each LateUpdate drops cache entries whose referencing objects
 * have all been destroyed, so the next request for that key queries again. The database, the
 * language and the caches are static and shared by every instance.
 */
using ObriTro;
using UnityEngine;

using System;
using System.Collections.Generic;

public class SqlText : CSingleton {
	private static SqliteDatabase s_sqlDb;
	private static string s_dbName;
	
	private static string s_langEnum 	= "EN";
	private static int s_languageID;
	
	// currently used text
	[SerializeField]
	private static Dictionary<string, SqlString> s_currentText = new Dictionary<string, SqlString>();
	
	// for future use
	[SerializeField]
	private static Dictionary<string, Dictionary<string, SqlString>> s_allText	= new Dictionary<string, Dictionary<string, SqlString>>();
	
	private bool m_bInit;
	
	void LateUpdate() {
		CheckRefCount();
	}

	public bool IsInit() {
		return m_bInit;
	}
	
	public string getDbName {
		get {return s_dbName;}
	}
	
	public void ConfigureDb(string dbName) {
		s_dbName = dbName;
		
		s_currentText = new Dictionary<string, SqlString>();
		s_allText	= new Dictionary<string, Dictionary<string, SqlString>>();
		
		s_sqlDb = new SqliteDatabase(dbName);
	}
	
	/// <summary>
	/// Returns true whenever the query yields a table, even one with no rows, so it checks the
	/// connection and not whether the key exists.
	/// </summary>
	public bool CheckDBConnection(string key) {
		if (s_sqlDb != null) {
			string sqlQuery = string.Format("select {0} from localized_texts Where TOKEN = '{1}'", s_langEnum, EscapeSqlValue(key));
			DataTable dt = s_sqlDb.ExecuteQuery(sqlQuery);
			if (dt != null) {
				return true;
			}
		}
		
		return false;
	}
	
	public void LoadLanguageSetting() {
		int selectedLanguage = -1;
		if (selectedLanguage == -1) {
			D.Warn("Language is NOT set, using phone settings!", false);
			
			string phoneLang = "EN";
			phoneLang = phoneLang.ToUpper();
			// JA and PT are mapped to the JP and PR codes that GetLanguageId and ChangeLanguage
			// use.
			if (phoneLang == "JA") {
				phoneLang = "JP";
			} else if (phoneLang == "PT") {
				phoneLang = "PR";
			}
			
			string deviceLang = string.Empty;
			// deviceLang is empty here, so Contains("EN") is false and the method returns early,
			// leaving s_langEnum unchanged and m_bInit false.
			if (!deviceLang.Contains(phoneLang.ToUpper())) {
				return;
			}
			
			s_langEnum = phoneLang;
			selectedLanguage = GetLanguageId(s_langEnum);
		}
		
		ChangeLanguage(selectedLanguage);
		m_bInit = true;
	}
	
	public int GetSelectedLanguage {
		get {return s_languageID;}
	}
	
	public string LoadSqlText(string key, GameObject refGo) {
		if (s_currentText.ContainsKey(key)) {
			return s_currentText[key].getStr(refGo);
		}
		
		// attempt to load text
		if (s_sqlDb == null) {
			D.Error("SQL DB IS NULL RETURNING EMPTY STRING", true);
			return string.Empty;
		}
		
		
		string sqlQuery = string.Format("select {0} from localized_texts Where TOKEN = '{1}'", s_langEnum, EscapeSqlValue(key));
		DataTable dt = s_sqlDb.ExecuteQuery(sqlQuery);
		// Only the first row and the first column are read, and the value is cast straight to
		// string.
		if (dt != null && dt.Rows != null && dt.Rows.Count > 0) {
		    var row = dt.Rows[0];
		    var val = (string)row[dt.Columns[0]];
			D.Warn("queried value for key " + key + " is " + val, false);
			// The entry is cached under the key with refGo as its first reference, so the getStr
			// call that follows finds refGo already listed.
			s_currentText.Add(key, new SqlString(val, refGo));
			return s_currentText[key].getStr(refGo);
		}
		
		D.Warn(" the text that you are trying to load is not in SqlDB", false);
		
		// A missing key returns the key itself and is not cached, so every later call for it
		// queries the database again.
		return key;
	}
	
	private static string EscapeSqlValue(string value) {
		// Doubling each single quote keeps a key that contains ' inside the quoted SQL literal,
		// and null passes through unchanged.
		return value == null ? value : value.Replace("'", "''");
	}
	
	
	// only used for loading language setting
	private void ChangeLanguage(int selectedLanguage) {
		s_languageID = selectedLanguage;
		
		// Ids 0 and 10 both select English; any id not listed, including -1, keeps the previous
		// s_langEnum while the id is still stored.
		if (selectedLanguage == 0 || selectedLanguage == 10) {
			s_langEnum = "EN";
		}
		else if (selectedLanguage == 1) {
			s_langEnum = "JP";
		}
		else if (selectedLanguage == 2) {
			s_langEnum = "FR";
		}
		else if (selectedLanguage == 3) {
			s_langEnum = "PR";
		}
		else if (selectedLanguage == 8) {
			s_langEnum = "ES";
		}
	}
	
	/// <summary>
	/// Codes are tested in order with Contains, so a locale holding several codes resolves to the
	/// first match, and unknown locales fall back to 0.
	/// </summary>
	private int GetLanguageId(string locale) {
		if (locale.Contains("EN")) {
			return 0;
		} else if (locale.Contains("JP")) {
			return 1;
		} else if (locale.Contains("FR")) {
			return 2;
		} else if (locale.Contains("PR")) {
			return 3;
		} else if (locale.Contains("ES")) {
			return 8;
		} else {
			return 0;
		}
	}
	
	
	private void CheckRefCount() {
		// Keys are collected first because removing from s_currentText while enumerating its Keys
		// would throw; getRefCount also prunes null references as it counts.
		List<string> removeKeys = new List<string>();
		
		// update ref count first
		foreach(var key in s_currentText.Keys) {
			if (s_currentText[key].getRefCount == 0) {
				removeKeys.Add(key);
			}
		}
		
		// remove destroyed values
		foreach (var key in removeKeys) {
			s_currentText.Remove(key);
		}
		removeKeys.Clear();
	}

}
