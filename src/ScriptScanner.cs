/*
 * Scans a range of stage XML files and logs, per chapter, which background items they use and how
 * often. Start scans the stages numbered start to end inclusive. For each stage, LoadStageData
 * deserializes the stage into m_currentStageData. AddToList then records its background and every
 * item with id 11 under the stage's chapter name. Totals build up in chapterNames and
 * chapterDataDict across calls until ResetData clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class ScriptScanner : MonoBehaviour 
{
	public int start;
	public int end;
	private VNStageData m_currentStageData;
	/// <summary>
	/// Holds chapters in first-seen order. That order sets the output order and decides which
	/// chapters count as earlier in AddToList.
	/// </summary>
	private List<string > chapterNames = new List<string>();
	private Dictionary<string, ChapterData > chapterDataDict = new Dictionary<string, ChapterData>();

	private class ItemData
	{
		public Type type;
		public int count;
		public ItemData(Type type, int count)
		{
			this.type = type;
			this.count = count;
		}
	}
	
	private class ChapterData
	{
		public List<string> itemNames = new List<string>();
		public Dictionary<string, ItemData> items = new Dictionary<string, ItemData>();
		/// <summary>
		/// The first call for a name stores the given type with count 1. Later calls only increment
		/// the count and keep the first type.
		/// </summary>
		public void AddItem(string item, Type type)
		{
			if (itemNames.Contains(item))
			{
				ItemData data = items[item];
				data.count ++;
				items[item] = data;
			}
			else
			{
				ItemData data = new ItemData(type, 1);
				items.Add(item, data);
				itemNames.Add(item);
			}
		}
	}

	private enum Type
	{
		BG = 0,
		SFX = 1
	}

	// Use this for initialization
	void Start () 
	{
		Scan (start, end);
	}
	
	// Update is called once per frame
	void Update () {}

	/// <summary>
	/// Scan script from X to Y and summarize the items in each chapter.
	/// </summary>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public void Scan(int from, int to)
	{
		// An empty range returns before anything is logged.
		if (to < from)
		{
			return;
		}
		else
		{
			int i = from;
			while (true) 
			{
				if (i > to)
				{
					break;
				}
				// open the xml and find the items
				LoadStageData (i);
				// check every item found in the list

				AddToList(m_currentStageData.ChapterName, m_currentStageData.Background, Type.BG);
				// The items array must be non-null in every stage file, or this loop throws.
				for (int j = 0; j < m_currentStageData.items.Length; j++) 
				{
					if (m_currentStageData.items[j].id == 11)
					{
						AddToList(m_currentStageData.ChapterName, m_currentStageData.items[j].Value, Type.BG);
					}
				}
				i++;
			}
		}

		string result = string.Empty;
		foreach (string chapter in chapterNames)
		{
			ChapterData chData = chapterDataDict[chapter];
			chData.itemNames.Sort();
			result += chapter + "\n";
			foreach (string item in chData.itemNames)
			{
				ItemData itemData = chData.items[item];
				// Every entry Scan adds is typed BG, so this filter currently prints them all.
				if (itemData.type == Type.BG)
				{
					result += "Item: " + item + ", Type: " + itemData.type.ToString() + ", Count: " + itemData.count + "\n";
				}
			}
		}
		Debug.Log (result);
	}

	/// <summary>
	/// Without this, a second Scan adds its counts on top of the first.
	/// </summary>
	public void ResetData()
	{
		chapterNames.Clear ();
		chapterDataDict.Clear ();
	}

	private void LoadStageData(int stageNumber)
	{
		XmlSerializer deserializer = new XmlSerializer(typeof(VNStageData));
		// The asset is looked up by the stage number as text, for example "12" for stage 12.
		TextAsset asset = ObriTro.Service.Get<ObriTro.AssetService>().GetRegularAsset<TextAsset>("xmlfiles", stageNumber.ToString());
		StringReader reader = new StringReader(asset.text);
		m_currentStageData = (VNStageData)deserializer.Deserialize (reader);
	}

	private void AddToList(string chapterName, string item, Type type)
	{
		ChapterData chapterData;
		if (!chapterNames.Contains (chapterName)) 
		{
			chapterData = new ChapterData();
			chapterDataDict.Add(chapterName, chapterData);
			chapterNames.Add(chapterName);
		}
		// An item first seen in an earlier chapter is credited there. Example: chapters [A, B]
		// with "x" already in A. Adding "x" for B finds it at index 0, raises A's count to 2 and
		// returns, so B never lists "x".
		int cIndex = chapterNames.IndexOf (chapterName);
		for (int i=0; i<cIndex; i++) 
		{
			if (chapterDataDict[chapterNames[i]].items.ContainsKey (item))
			{
				ChapterData pastChapter = chapterDataDict[chapterNames[i]];
				pastChapter.AddItem(item, type);
				chapterDataDict[chapterNames[i]] = pastChapter;
				return;
			}
		}
		chapterData = chapterDataDict[chapterName];
		chapterData.AddItem (item, type);
		chapterDataDict [chapterName] = chapterData;
	}
}
