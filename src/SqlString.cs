/*
 * Pairs one translated string with the GameObjects that read it, so the owner can tell when no
 * living object still uses the text.
 */
using System.Collections.Generic;
using UnityEngine;

// struct to hold translated text + all gameobject using the text
[System.Serializable]
public class SqlString {
	[SerializeField]
	private string m_str;
	
	[SerializeField]
	private List<GameObject> m_refGoList = new List<GameObject>();
	
	public SqlString(string str, GameObject refGo) {
		m_str = str;
		m_refGoList.Add(refGo);
	}
	
	/// <summary>
	/// Each read registers the caller, and the Contains check keeps the list free of duplicates.
	/// </summary>
	public string getStr(GameObject refGo) {
		if (!m_refGoList.Contains(refGo)) {
			m_refGoList.Add(refGo);
		}
		
		return m_str;
	}
	
	public string str {
		get {return m_str;}
		private set {m_str = value;}
	}
	
	public int getRefCount {
		get {
			UpdateReferenceCount();
			return m_refGoList.Count;
		}
	}
	
	
	/// <summary>
	/// Destroyed Unity objects compare equal to null, and decrementing i after RemoveAt re-checks
	/// the element that shifted into the freed slot.
	/// </summary>
	private void UpdateReferenceCount() {
		for (int i=0; i<m_refGoList.Count; i++) {
			if (m_refGoList[i] == null) {
				m_refGoList.RemoveAt(i);
				i--;
			}
		}
	}

}
