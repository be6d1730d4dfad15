/*
 * Drives one save or load slot button. Init stores the slot id, the click callback and the mode,
 * then UpdateLooks reads the slot's saved string from the game data. It switches the button
 * between an empty look and a filled look that shows a title, a local date and a screenshot loaded
 * from disk. OnClick passes the slot id to the stored callback and sends an analytics event; in
 * load mode the callback fires only if the slot had data at the last UpdateLooks. Hovering an
 * interactable button plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityExtensions;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

public class SaveLoadButton : MonoBehaviour, IPointerEnterHandler
{
    public int ID { get { return m_id; } }

    private BELRENEXAction m_onClickAction;
    private bool m_isLoad;

    /// <summary>
    /// Stays 1 until Init sets the real slot id.
    /// </summary>
    private int m_id = 1;

    [SerializeField] private Image m_screenShotImage;
    [SerializeField] private Text m_titleText;
    [SerializeField] private Text m_dateText;
    [SerializeField] private Text m_noneText;

    [SerializeField] private Sprite m_emptySlot;
    [SerializeField] private Sprite m_savedSlot;

    /// <summary>
    /// Set only by UpdateLooks, so it reflects the slot as of the last refresh, and OnClick reads
    /// it in load mode.
    /// </summary>
    private bool m_isHasData;

    /// <summary>
    /// Must run before OnClick, because m_onClickAction is null until this is called.
    /// </summary>
    public void Init(int id,BELRENEXAction clickCallback, bool isload)
    {
        m_isLoad = isload;
        m_onClickAction = clickCallback;
        m_id = id;

        UpdateLooks();
    }

    public void UpdateLooks()
    {
        string dataString = GameUtility.GetGameData().getSaveData(m_id);
        // A null or empty save string counts as an empty slot: only the "none" text shows and the
        // empty sprite is used.
        if (string.IsNullOrEmpty(dataString))
        {
            m_screenShotImage.gameObject.SetActive(false);
            m_titleText.gameObject.SetActive(false);
            m_dateText.gameObject.SetActive(false);
            m_noneText.gameObject.SetActive(true);
            m_isHasData = false;

            GetComponent<Image>().sprite = m_emptySlot;
            return;
        }

        m_isHasData = true;

        // Index 0 is shown as the title and index 1 is parsed as whole seconds; if there is no '_'
        // the index 1 access throws, and int.Parse throws on a non-integer field.
        string[] splitData = dataString.Split('_');

        m_noneText.gameObject.SetActive(false);
        m_screenShotImage.gameObject.SetActive(true);
        m_titleText.gameObject.SetActive(true);
        m_dateText.gameObject.SetActive(true);

        m_titleText.text = splitData[0];
        int timestamp = int.Parse(splitData[1]);
        // Seconds are added to the Unix epoch in UTC and then converted to local time; for example
        // 86400 gives 1970-01-02 00:00 UTC before conversion.
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        dt = dt.AddSeconds(Convert.ToDouble(timestamp));
        dt = TimeZone.CurrentTimeZone.ToLocalTime(dt);
        m_dateText.text = dt.ToString();
        // The path has no extension, for example slot 3 reads ".../PrintScreenImage/save_slot_3".
        m_screenShotImage.sprite = LoadPNG(LocalPath.GameStatePath+ "/PrintScreenImage/save_slot_"+m_id);
        GetComponent<Image>().sprite = m_savedSlot;
    }

    /// <summary>
    /// Reads the file's bytes into a texture, which LoadImage resizes to the image's own size, and
    /// builds a sprite over the whole texture with a centred pivot. If the file is missing it logs
    /// an error and returns null.
    /// </summary>
    public Sprite LoadPNG(string filePath)
    {
        Debug.Log(filePath);

        if (System.IO.File.Exists(filePath))
        {
            byte[] bytes = System.IO.File.ReadAllBytes(filePath);
            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
            tex.LoadImage(bytes);
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            return sprite;
        }

        Debug.LogError("IMAGE NOT FOUND path:" + filePath);
        return null;
    }

    public void OnClick()
    {
        if (m_isLoad)
        {
            // In load mode a click on an empty slot does not invoke the callback, but the "Load"
            // analytics event is still sent.
            if (m_isHasData)
            {
                m_onClickAction.InvokeEvent(m_id);
            }

            string eventName = "Load";
            Dictionary<string, object> eventParameters = new Dictionary<string, object>();
            eventParameters.Add("slotid", m_id.ToString());
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParameters);
        }
        else
        {
            // In save mode the callback always runs, whether or not the slot already holds data.
            m_onClickAction.InvokeEvent(m_id);

            string eventName = "Save";
            Dictionary<string, object> eventParameters = new Dictionary<string, object>();
            eventParameters.Add("slotid", m_id.ToString());
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParameters);
        }
    }

    public void OnPointerEnter (PointerEventData eventData)
    {
		// The hover sound plays only while the Button on this object is interactable.
		if (gameObject.gameObject.GetComponent<Button>().IsInteractable ())
			{
				ObriTro.Service.Get<SoundService>().PlayOneShot("MouseHoverButton");
			}
    }

    void OnMouseExit()
    {
		
    }
}
