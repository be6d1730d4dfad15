/*
 * Slides a menu bar in and out and fades it, hiding the menu button while the bar is open.
 * MenuButton and HideButton only switch the mode; Update eases the bar's position and alpha toward
 * that mode's target every frame.
 */
using UnityEngine;

public class ButtonMenusScript : MonoBehaviour {

    [SerializeField]
    private CanvasGroup m_MenuButton;
    [SerializeField]
    private CanvasGroup m_MenuBarCanvasGroup;
    [SerializeField]
    private RectTransform m_MenuBar;

    private enum MenuMode {
        ClosedMenu,
        OpenedMenu
    }
    private MenuMode m_CurrentMenuMode;

	// Use this for initialization
	void Start () {
        m_MenuBarCanvasGroup.alpha = 0;
        m_CurrentMenuMode = MenuMode.ClosedMenu;
    }
	
    public void MenuButton() {
        // Snaps the bar to the closed offset, so each opening slides in from the same spot.
        m_MenuBar.anchoredPosition = new Vector2(532.0f, 0.0f);
        m_MenuButton.alpha = 0;
        m_MenuButton.blocksRaycasts = false;
        m_CurrentMenuMode = MenuMode.OpenedMenu;
    }

    public void HideButton() {
        m_MenuButton.alpha = 1;
        m_MenuButton.blocksRaycasts = true;
        m_CurrentMenuMode = MenuMode.ClosedMenu;
    }

	// Update is called once per frame
	void Update () {
        switch (m_CurrentMenuMode) {
            case MenuMode.OpenedMenu:
                // Lerp with t = deltaTime*7 closes a fixed share of the remaining gap each frame:
                // about 12% at 60 fps, so the motion slows as it nears the target.
                m_MenuBar.anchoredPosition = Vector2.Lerp(m_MenuBar.anchoredPosition, new Vector2(0.0f, 0.0f), Time.deltaTime * 7.0f);
                m_MenuBarCanvasGroup.alpha = Mathf.Lerp(m_MenuBarCanvasGroup.alpha, 1f, Time.deltaTime * 7.0f);
                break;

            case MenuMode.ClosedMenu:
                m_MenuBar.anchoredPosition = Vector2.Lerp(m_MenuBar.anchoredPosition, new Vector2(532.0f, 0.0f), Time.deltaTime * 3.0f);
                m_MenuBarCanvasGroup.alpha = Mathf.Lerp(m_MenuBarCanvasGroup.alpha, 0f, Time.deltaTime * 10.0f);
                break;
        }
	}
}
