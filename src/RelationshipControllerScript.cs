/*
 * Runs the relationship screen: one thumbnail per profile, plus a full-body picture and name for
 * the selected character. Every other thumbnail gets a meter showing how the selected character
 * stands with that person. Meter definitions come from the chart data, grouped per main character
 * into RelationshipStatus entries whose positions must line up with CharactersList values. Start
 * parses, builds thumbnails, then draws, and each later selection change refreshes the picture,
 * meters and name together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using UnityEngine.UI;

/// <summary>
/// One main character's meter definitions, kept in the order they appear in the chart data.
/// </summary>
[Serializable]
internal class RelationshipStatus
{
	public int m_ID;
	public string m_Name;
	public List<RelationshipMeter> m_RelationshipMeters = new List<RelationshipMeter>();

	public RelationshipStatus(int _ID, string _Name, List<RelationshipMeter> _RelationshipMeters)
	{
		m_ID = _ID;
		m_Name = _Name;
		m_RelationshipMeters = _RelationshipMeters;
	}
}
        
/// <summary>
/// One meter: whose relationship it tracks, the player variable holding its current value, and the
/// initial and maximum values used to turn both into fractions.
/// </summary>
[Serializable]
internal struct RelationshipMeter
{
    public int m_ID;
    public string m_WhoseRelationship;
    public int m_InitialValue;
	public int m_MaxValue;
	public string m_Variable;

    public RelationshipMeter(int _ID, string _WhoseRelationship, int _InitialValue, int _MaxValue, string _Variable)
	{
        m_ID = _ID;
        m_WhoseRelationship = _WhoseRelationship;
        m_InitialValue = _InitialValue;
		m_MaxValue = _MaxValue;
		m_Variable = _Variable;
	}
}

/// <summary>
/// Inspector data for one character thumbnail, including the unlockable button attached to it.
/// </summary>
[Serializable]
public class RelationshipProfile
{
    public string m_Name;
    
    public Sprite m_Avatar;

	public Sprite m_WholeBodyPic;

	public UnlockableButtonScript m_Button;

	public RelationshipProfile(string _Name, Sprite _Avatar, Sprite _WholeBodyPic)
	{
		m_Name = _Name;
		m_Avatar = _Avatar;
		m_WholeBodyPic = _WholeBodyPic;
	}
}

public class RelationshipControllerScript : MonoBehaviour
{
    /// <summary>
    /// The enum values are used as indices into the profiles, glow images, names and relationship
    /// statuses, so their order must match all four.
    /// </summary>
    public enum CharactersList
    {
        Isabella,
        Hannah,
        Zachary,
		Marianne,
        Rebecca,
		Ashton,
		Luke,
		Epilogue = 6,
		CharCount
    }

	string[] names = new string[]{
		"Isabella Santos",
		"Hannah Wright",
		"Zachary Steele",
		"Marianne McCollough",
		"Rebecca Gales",
		"Ashton Frey",
		"Luke Wright",
	};

	[SerializeField]
	private Text characterName;

    [SerializeField]
    RelationshipProfile[] m_RelationshipProfiles;

    [SerializeField]
    private RectTransform m_CharactersRect;

    [SerializeField]
    private GameObject m_CharacterThumbnail;

    [SerializeField]
    private Image[] m_glowImages;

	private CharactersList m_CurrentCharacter;

    VNManager m_CurrentChapter = new VNManager();

    [SerializeField]
    private Image m_WholeBodySprite;

    List<RelationshipThumbnailScript> m_RelationshipBars = new List<RelationshipThumbnailScript>();

    private List<RelationshipStatus> m_RelationshipStatus = new List<RelationshipStatus>();

    private VNRelationshipChartData m_relationshipData;

    void Start()
	{
		// The prologue opens on the first character. Any other chapter name must be a
		// CharactersList member, or Enum.Parse throws.
		if (m_CurrentChapter.CurrentChapterName == "Prologue") {
			m_CurrentCharacter = CharactersList.Isabella;
		}
		else{
			m_CurrentCharacter = (CharactersList)Enum.Parse(typeof(CharactersList), m_CurrentChapter.CurrentChapterName);
		}
		m_relationshipData = GameUtility.GetRelationshipData();

        m_CharacterThumbnail.SetActive(false);

        // The data must be parsed and the thumbnails built before RefreshBars, which reads both
        // the status list and the thumbnail list.
        ParseXMLDataToList();

        PopulateCharacters();

        RefreshCharacter();

        RefreshBars(m_CurrentCharacter);
		ChangeCharacterName ((int)m_CurrentCharacter);
        // Calls CheckToUnlock with false on every profile button, then with true on the first N,
        // where N is the player's unlocked relationship count.
        for (int i = 0; i < m_RelationshipProfiles.Length; i++)
        {
            m_RelationshipProfiles[i].m_Button.CheckToUnlock(false);
        }
        for (int j = 0; j < GameUtility.GetGamePlayer().getUnlockedRelationship(); j++)
        {
            m_RelationshipProfiles[j].m_Button.CheckToUnlock(true);
        }
    }

    /// <summary>
    /// Groups consecutive rows by their main field: a new RelationshipStatus starts whenever main
    /// changes, and meter ids restart at 0. Rows A-x, A-y, B-x give status 0 for A with meters 0
    /// and 1, and status 1 for B with meter 0. A main that reappears after another one starts a
    /// second entry.
    /// </summary>
    private void ParseXMLDataToList()
    {
        string lastname = "none";
        int statusID = 0;
        int meterID = 0;
		foreach(var character in m_relationshipData.relationshipstatus)
		{
			if(character.main != lastname)
			{
				m_RelationshipStatus.Add(new RelationshipStatus(statusID++, character.main, new List<RelationshipMeter>()));
                lastname = character.main;
                meterID = 0;//reset id for char
            }
			// statusID was post-incremented, so statusID-1 is the entry just added or still being
			// filled.
			m_RelationshipStatus[statusID-1].m_RelationshipMeters.Add(new RelationshipMeter(meterID++, character.name, character.initialvalue, character.maxvalue, character.variable));
        }
    }

    private void PopulateCharacters()
    {
        for(int i=0; i<m_RelationshipProfiles.Length; i++)
        {
            GameObject t_Thumbnail = Instantiate(m_CharacterThumbnail);
            t_Thumbnail.SetActive(true);
            t_Thumbnail.transform.SetParent(m_CharactersRect, false);
			m_RelationshipBars.Add(t_Thumbnail.GetComponent<RelationshipThumbnailScript>());
			m_RelationshipBars[i].InitiateRelationshipThumbnail(m_RelationshipProfiles[i]);
        }
    }

    /// <summary>
    /// The selected character's own thumbnail gets the neutral colour and no slider. The others
    /// take its meters in order through the bar counter, so with character 2 selected, thumbnails
    /// 0, 1 and 3 use meters 0, 1 and 2.
    /// </summary>
    private void RefreshBars(CharactersList _CharacterSelected)
    {
        ResetGlow();

        m_glowImages[(int)_CharacterSelected].enabled = true;

        int bar = 0;
        for (int i=0; i< m_RelationshipBars.Count; i++)
        {
            if (i != (int)_CharacterSelected)
            {
                RelationshipMeter r = m_RelationshipStatus[(int)_CharacterSelected].m_RelationshipMeters[bar];
                float barMeter, initValue = 0f;
				// Both values become fractions of the maximum, and the casts avoid integer
				// division. A variable of 30 and an initial value of 20, with a maximum of 100,
				// give 0.3 and 0.2.
				barMeter = (float)GameUtility.GetGamePlayer().getPlayerVNVariable(r.m_Variable) / r.m_MaxValue;
				initValue = r.m_InitialValue / (float)r.m_MaxValue;

				m_RelationshipBars[i].SetNewRelationship(GameUtility.GetGamePlayer().isNewPlayerRelationship(r.m_Variable));
				m_RelationshipBars[i].RefillBar("5E0000FF",barMeter, initValue);
				bar++;
            }
            else
            {
				m_RelationshipBars[i].SetNewRelationship(false);
				m_RelationshipBars[i].RefillBar("323232FF", 1f, 0f);
            }
        }
    }

    public void CharacterSelected(int _CharIndex)
    {
        
        // Reselecting the current character skips the redraw but still plays the click sound.
        if((int)m_CurrentCharacter != _CharIndex)
		{
			m_CurrentCharacter = (CharactersList)_CharIndex;
            RefreshCharacter();
            RefreshBars(m_CurrentCharacter);
			ChangeCharacterName ((int)m_CurrentCharacter);
        }

		ObriTro.Service.Get<SoundService> ().PlayOneShot ("MouseButtonClick", null, 1.0f, 1.0f, 128);
    }

	/// <summary>
	/// Steps through unlocked characters only and wraps at both ends. With 3 unlocked, next from 2
	/// goes to 0 and previous from 0 goes to 2.
	/// </summary>
	public void ChangeCharacter(bool _isNext)
	{
		if (_isNext) {
			if ((int)m_CurrentCharacter < GameUtility.GetGamePlayer ().getUnlockedRelationship () - 1) {
				m_CurrentCharacter++;
			} else {
				m_CurrentCharacter = 0;
			}
		} else {
			if ((int)m_CurrentCharacter > 0) {
				m_CurrentCharacter--;
			} else {
				m_CurrentCharacter = (CharactersList)GameUtility.GetGamePlayer ().getUnlockedRelationship () - 1;
			}
		}
		RefreshCharacter ();
		RefreshBars(m_CurrentCharacter);
		ChangeCharacterName ((int)m_CurrentCharacter);
	}

    public void Close()
    {
        VNManager.Instance.ChangePopup(VNUIManager.VNPopupScreen.NONE);
		ObriTro.Service.Get<SoundService> ().PlayOneShot ("MouseButtonClick", null, 1.0f, 1.0f, 128);
    }

	private void RefreshCharacter()
	{
		m_WholeBodySprite.sprite = m_RelationshipProfiles[(int)m_CurrentCharacter].m_WholeBodyPic;
	}

    private void ResetGlow()
    {
        foreach (Image glowing in m_glowImages)
        {
            glowing.enabled = false;
        }
    }

	private void ChangeCharacterName(int id)
	{
		// Does nothing when no name label is assigned.
		if (characterName == null) {
			return;
		}

		characterName.text = names [id];
	}
}
