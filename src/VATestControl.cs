/*
 * Drives a character test panel. Awake fills the dropdowns: characters come from the serialized
 * m_characterVoiceData, and the other lists are fixed. Start initializes VNUIManager and, after
 * three seconds, opens the selected character. The public methods read the selected dropdown
 * option text and pass it to VNUIManager for currentCharacter. Only OpenCharacter sets
 * currentCharacter, so every other call acts on the character opened last.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// These serializable classes let the character and voice lists be edited in the inspector as
/// m_characterVoiceData.
/// </summary>
[System.Serializable]
public class CharacterVoiceData
{
	[SerializeField]
	public List<CharacterPackage> Characters;
}

[System.Serializable]
public class CharacterPackage
{
	[SerializeField]
	public string name;
	[SerializeField]
	public List<VoiceFile> VoiceFiles;
}

[System.Serializable]
public class VoiceFile
{
	[SerializeField]
	public string name;
	/// <summary>
	/// Not read anywhere in this class; only name is passed on.
	/// </summary>
	[SerializeField]
	public string type;
}

public class VATestControl : MonoBehaviour 
{
	[SerializeField]
	private Dropdown m_characterDropDown;
	[SerializeField]
	private Dropdown m_loudnessDropDown;
	[SerializeField]
	private Dropdown m_mouthTypeDropDown;
	[SerializeField]
	private Dropdown m_emotionDropDown;
	[SerializeField]
	private Dropdown m_poseDropDown;
	[SerializeField]
	private Dropdown m_armDropDown;
	[SerializeField]
	private Dropdown m_animationDropDown;
	[SerializeField]
	private VNUIManager m_uiManager;
	[SerializeField]
	private CharacterVoiceData m_characterVoiceData;

	/// <summary>
	/// CharTalk casts the loudness dropdown index to this enum. Dropdown index 0 must be Low and 3
	/// must be Shout, so reordering either side changes which voice file plays.
	/// </summary>
	private enum Loudness
	{
		Low,
		Normal,
		NormalShout,
		Shout
	}

	/// <summary>
	/// Null until OpenCharacter runs. Until then, CharTalk finds no character and returns, while
	/// the other handlers pass null through.
	/// </summary>
	private string currentCharacter;

	/// <summary>
	/// Filled here, before Start, so the delayed OpenCharacter reads indices against populated
	/// option lists.
	/// </summary>
	private void Awake () 
	{
		LoadCharacterDropboxOptions ();
		LoadEmotionDropboxOptions ();
		LoadAnimationDropboxOptions ();
		LoadPoseDropboxOptions ();
		LoadArmDropboxOptions ();
	}
	
	// Use this for initialization
	void Start () 
	{
		m_uiManager.Init ();
		// Invoke looks the method up by name string, so renaming OpenCharacter silently stops this
		// call.
		Invoke ("OpenCharacter", 3f);
	}
	
	// Update is called once per frame
	void Update () {}

	private void LoadEmotionDropboxOptions()
	{
		Debug.Log ("loading animations");
		// The option text is passed as-is to VNUIManager, so each string must match a name it
		// accepts.
		List<Dropdown.OptionData> newOptions = new List<Dropdown.OptionData>();
		newOptions.Add(new Dropdown.OptionData("Emotion00Default"));
		newOptions.Add(new Dropdown.OptionData("Emotion01Smile"));
		newOptions.Add(new Dropdown.OptionData("Emotion02Happy"));
		newOptions.Add(new Dropdown.OptionData("Emotion03Jolly"));
		newOptions.Add(new Dropdown.OptionData("Emotion04Taunting"));
		newOptions.Add(new Dropdown.OptionData("Emotion05Embarrassed"));
		newOptions.Add(new Dropdown.OptionData("Emotion06Shy"));
		newOptions.Add(new Dropdown.OptionData("Emotion07Confused"));
		newOptions.Add(new Dropdown.OptionData("Emotion08Worried"));
		newOptions.Add(new Dropdown.OptionData("Emotion09Sad"));
		newOptions.Add(new Dropdown.OptionData("Emotion10Afraid"));
		newOptions.Add(new Dropdown.OptionData("Emotion11Annoyed"));
		newOptions.Add(new Dropdown.OptionData("Emotion12Outrage"));
		newOptions.Add(new Dropdown.OptionData("Emotion13Manic"));
		newOptions.Add(new Dropdown.OptionData("Emotion14Strict"));
		newOptions.Add(new Dropdown.OptionData("Emotion15Cry"));
		newOptions.Add(new Dropdown.OptionData("Emotion16Surprised"));
		newOptions.Add(new Dropdown.OptionData("Emotion17Confused"));
		newOptions.Add(new Dropdown.OptionData("Emotion18Shocked"));
		newOptions.Add(new Dropdown.OptionData("Emotion19Tsundere"));
		newOptions.Add(new Dropdown.OptionData("Emotion20WarmSmile"));
		newOptions.Add(new Dropdown.OptionData("Emotion21Angry"));
		newOptions.Add(new Dropdown.OptionData("Emotion22Thinking"));
		newOptions.Add(new Dropdown.OptionData("Emotion23Disgust"));
		newOptions.Add(new Dropdown.OptionData("Emotion24Judging"));
		newOptions.Add(new Dropdown.OptionData("Emotion25Suspicious"));
		newOptions.Add(new Dropdown.OptionData("Emotion26Provoking"));
		if (newOptions.Count > 0)
		{
			m_emotionDropDown.options = newOptions;
		}
	}

	private void LoadAnimationDropboxOptions()
	{
		Debug.Log ("loading emotions");
		List<Dropdown.OptionData> newOptions = new List<Dropdown.OptionData>();
		newOptions.Add(new Dropdown.OptionData("Side01-HeadNod"));
		newOptions.Add(new Dropdown.OptionData("Side01-HeadShake"));
		newOptions.Add(new Dropdown.OptionData("Side01-Idle"));
		newOptions.Add(new Dropdown.OptionData("Side01-Side02"));
		newOptions.Add(new Dropdown.OptionData("Side01-Side03"));
		newOptions.Add(new Dropdown.OptionData("Side01-Side04"));
		newOptions.Add(new Dropdown.OptionData("Side02-HeadNod"));
		newOptions.Add(new Dropdown.OptionData("Side02-HeadShake"));
		newOptions.Add(new Dropdown.OptionData("Side02-Idle"));
		newOptions.Add(new Dropdown.OptionData("Side02-Side01"));
		newOptions.Add(new Dropdown.OptionData("Side02-Side03"));
		newOptions.Add(new Dropdown.OptionData("Side03-Idle"));
		newOptions.Add(new Dropdown.OptionData("Side03-Side01"));
		newOptions.Add(new Dropdown.OptionData("Side03-Side02"));
		if (newOptions.Count > 0)
		{
			m_animationDropDown.options = newOptions;
		}
	}

	private void LoadPoseDropboxOptions()
	{
		Debug.Log ("loading poses");
		List<Dropdown.OptionData> newOptions = new List<Dropdown.OptionData>();
		newOptions.Add(new Dropdown.OptionData("Side01"));
		newOptions.Add(new Dropdown.OptionData("Side02"));
		newOptions.Add(new Dropdown.OptionData("Side03"));
		if (newOptions.Count > 0)
		{
			m_poseDropDown.options = newOptions;
		}
	}

	private void LoadArmDropboxOptions()
	{
		Debug.Log ("loading arms");
		List<Dropdown.OptionData> newOptions = new List<Dropdown.OptionData>();
		newOptions.Add(new Dropdown.OptionData("Pose01"));
		newOptions.Add(new Dropdown.OptionData("Pose02"));
		newOptions.Add(new Dropdown.OptionData("Pose03"));
		newOptions.Add(new Dropdown.OptionData("Pose04"));
		newOptions.Add(new Dropdown.OptionData("Pose05"));
		newOptions.Add(new Dropdown.OptionData("Pose06"));
		newOptions.Add(new Dropdown.OptionData("Pose07"));
		newOptions.Add(new Dropdown.OptionData("Pose08"));
		newOptions.Add(new Dropdown.OptionData("Pose09"));
		newOptions.Add(new Dropdown.OptionData("Pose10"));
		newOptions.Add(new Dropdown.OptionData("Pose11"));
		newOptions.Add(new Dropdown.OptionData("Pose12"));
		if (newOptions.Count > 0)
		{
			m_armDropDown.options = newOptions;
		}
	}

	private void LoadCharacterDropboxOptions()
	{
		Debug.Log ("loading characters");
		List<Dropdown.OptionData> newOptions = new List<Dropdown.OptionData>();
		for (int i=0; i<m_characterVoiceData.Characters.Count; i++) 
		{
			Dropdown.OptionData data = new Dropdown.OptionData(m_characterVoiceData.Characters[i].name);
			newOptions.Add(data);
		}
		// With no characters configured, the dropdown keeps whatever options it already had.
		if (newOptions.Count > 0)
		{
			m_characterDropDown.options = newOptions;
		}
	}

	public void OpenCharacter()
	{
		// The dropdown value is an index into options, so the text of the selected entry becomes
		// the character name.
		currentCharacter = m_characterDropDown.options [m_characterDropDown.value].text;
		// Everything is cleared before adding, so the panel shows one character at a time.
		m_uiManager.DestroyAllCharacters ();
		m_uiManager.CharAdd (currentCharacter, m_armDropDown.options[m_armDropDown.value].text, m_poseDropDown.options[m_poseDropDown.value].text, m_emotionDropDown.options[m_emotionDropDown.value].text, 0);
	}

	public void ChangeEmotion()
	{
		m_uiManager.CharEmote (currentCharacter, m_emotionDropDown.options[m_emotionDropDown.value].text);
	}

	public void ChangePose()
	{
		m_uiManager.CharChangePose (currentCharacter, m_poseDropDown.options[m_poseDropDown.value].text, false);
	}

	public void ChangeArm()
	{
		m_uiManager.CharChangeArm (currentCharacter, m_armDropDown.options[m_armDropDown.value].text, false);
	}

	public void PlayAnimation()
	{
		m_uiManager.CharAnim (currentCharacter, m_animationDropDown.options[m_animationDropDown.value].text);
	}

	public void CharTalk()
	{
		// Any int casts to the enum. Example: value 2 gives NormalShout, which reads
		// VoiceFiles[2].
		Loudness loudness = ((Loudness)m_loudnessDropDown.value);
		CharacterPackage character = GetCharacter (currentCharacter);
		if (character == null)
		{
			return;
		}
		// Stays null for values outside 0 to 3, which match no case.
		string fileName = null;
		switch (loudness)
		{
		case Loudness.Low:
			fileName = character.VoiceFiles[0].name;
			break;
		case Loudness.Normal:
			fileName = character.VoiceFiles[1].name;
			break;
		case Loudness.NormalShout:
			fileName = character.VoiceFiles[2].name;
			break;
		case Loudness.Shout:
			fileName = character.VoiceFiles[3].name;
			break;
		}
		
		// Also reached when the chosen voice file has a null name.
		if (fileName == null)
		{
			return;
		}
		// The mouth type is passed as the raw dropdown index, not its text.
		m_uiManager.charTalk(currentCharacter, fileName, m_mouthTypeDropDown.value);
	}

	/// <summary>
	/// Linear search that returns the first character whose name matches exactly, or null if none
	/// does. It logs the character count on every call.
	/// </summary>
	private CharacterPackage GetCharacter(string name)
	{
		Debug.Log (m_characterVoiceData.Characters.Count);
		for (int i=0; i<m_characterVoiceData.Characters.Count; i++) 
		{
			if (m_characterVoiceData.Characters[i].name == name)
			{
				return m_characterVoiceData.Characters[i];
			}
		}
		return null;
	}
}
