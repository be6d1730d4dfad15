/*
 * Drives the music room screen. It builds one button per music category and, for the chosen
 * category, one button per song, cloning both from templates. Clicks come back through callbacks
 * that find the clicked button in its list by reference, so list order must match the order of
 * batches and songs in the music data. Playing a song gives the sound service a callback that
 * either lights the song's glow or shows a warning for five seconds, and it also fetches the
 * song's picture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MusicRoom : MonoBehaviour {
	[SerializeField]
	private SongButton m_CategoryButtonTemplate;

	[SerializeField]
	private SongButton m_SongButtonTemplate;

    [SerializeField]
    private RectTransform m_CategoryButtonContainer;

    [SerializeField]
    private RectTransform m_SongButtonContainer;

	[SerializeField]
	private Image m_Image;

	[SerializeField]
	private GameObject m_Warning;

	VNMusicData musicData;

	/// <summary>
	/// Category buttons are added in batch order, so a button's index equals its batch index.
	/// </summary>
	List<SongButton> categoryButtons = new List<SongButton>();
	List<SongButton> songButtons = new List<SongButton>();
	/// <summary>
	/// The category whose songs are shown and the song button glowing as playing; either may be
	/// null.
	/// </summary>
	SongButton selectedCategory;
	SongButton currentBGMButtonPlaying;

	/// <summary>
	/// Holds the running warning coroutine so that a new warning can stop it and restart the
	/// five-second timer.
	/// </summary>
	IEnumerator enumerator = null;

	// Use this for initialization
	void Start () {
		Init();
	}

	public void Init()
    {
        musicData = GameUtility.GetMusicData();

        for (int i = 0; i < musicData.musicBatches.Count; i++)
        {
            SongButton songbutton = Instantiate(m_CategoryButtonTemplate.gameObject).GetComponent<SongButton>();
            songbutton.Init(musicData.musicBatches[i].category, null, null, SelectCategory);
            songbutton.gameObject.SetActive(true);
            categoryButtons.Add(songbutton);

            songbutton.transform.SetParent(m_CategoryButtonContainer,false);

			// The first batch starts selected, so the song list is filled as soon as the room
			// opens. With no batches, both lists stay empty.
			if (i == 0) 
			{
				selectedCategory = songbutton;
				songbutton.SetGlow (true);
				PopulateSongButtons (i);
			}

        }
	}

	void PopulateSongButtons(int index)
	{
		// Destroys the previous category's song buttons before building the new ones.
		ClearSongButtons ();

		for (int i = 0; i < musicData.musicBatches[index].songs.Count; i++)
		{
			SongButton songbutton = Instantiate(m_SongButtonTemplate.gameObject).GetComponent<SongButton>();
			songbutton.Init(musicData.musicBatches[index].songs[i].songName, musicData.musicBatches[index].songs[i].assetName , musicData.musicBatches[index].songs[i].image, PlaySong);
			songbutton.gameObject.SetActive(true);
			songButtons.Add(songbutton);

			songbutton.transform.SetParent(m_SongButtonContainer,false);

			// Lights the song that is already playing as background music, so the glow comes back
			// after switching categories.
			if (ObriTro.Service.Get<SoundService> ().isBGMPlaying (musicData.musicBatches [index].songs [i].assetName)) {
				Debug.Log ("Glow");
				currentBGMButtonPlaying = songbutton;
				currentBGMButtonPlaying.SetGlow (true);
			}

		}
	}

	void ClearSongButtons ()
	{
		for (int i = 0; i < songButtons.Count; i++) {
			Destroy (songButtons [i].gameObject);
		}
		songButtons.Clear ();
	}

	// Update is called once per frame
	void Update () {
	
	}

	void SelectCategory(object[] param)
	{
		for(int i=0; i<categoryButtons.Count; i++)
		{


			// Compares by reference against the button that SongButton.OnClick passes in param[0].
			if(categoryButtons[i] == (SongButton)param[0])
			{
				if (selectedCategory != null) {
					selectedCategory.SetGlow (false);
				}
				selectedCategory = categoryButtons [i];
				selectedCategory.SetGlow (true);

				PopulateSongButtons (i);
			}
		}
	}

	void PlaySong(object[] param)
	{
		for(int i=0; i<songButtons.Count; i++)
		{
			
			
			if(songButtons[i] == (SongButton)param[0])
			{
				// The new button's glow is not set here. It comes through the SetGlow callback
				// once the sound service reports back.
				ObriTro.Service.Get<SoundService> ().PlaySong (songButtons [i].AssetName,SetGlow);
				if (currentBGMButtonPlaying != null) {
					currentBGMButtonPlaying.SetGlow (false);
				}
				currentBGMButtonPlaying = songButtons [i];

				ObriTro.Service.Get<ObriTro.AssetService>().GetMusicSprite(songButtons[i].ImageName, SetSprite);
				break;
			}
		}
	}

	void SetGlow(object[] param)
	{
		// param[0] is the flag the sound service passes back. True lights the current song's glow,
		// and false shows the warning instead.
		if ((bool)param [0]) {
			currentBGMButtonPlaying.SetGlow (true);
		} 
		else 
		{
			if(enumerator != null)
			{
				StopCoroutine (enumerator);
			}
			enumerator = ShowWarning ();
			StartCoroutine (enumerator);
		}
	}

	IEnumerator ShowWarning()
	{
		m_Warning.SetActive (true);
		yield return new WaitForSeconds (5.0f);
		m_Warning.SetActive (false);
	}

	void SetSprite(object[] param)
	{
		m_Image.sprite = (Sprite)param [0];
	}

	public void OpenFolder()
	{
		// Drops the last segment of the data path and appends the music folder. For example,
		// /a/b/Game_Data splits into "", a, b and Game_Data, and the loop keeps the first three
		// and rejoins them as /a/b.
		string path = Application.dataPath;
		int backPath = 1;
		string[] pathArray = path.Split('/');
		path = "";
		for (int i = 0; i < pathArray.Length - backPath; i++)
		{
			path += pathArray[i];
			if ( i < pathArray.Length - backPath - 1)
			{
				path += "/";
			}
		}
		path += GameConstants.MUSIC_STORAGE_PATH;
		Application.OpenURL("file://" + path);
	}
}
