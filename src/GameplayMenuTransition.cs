/*
 * Keeps inspector references to a button-menu controller and its menu buttons; the OnEnable and
 * HideButton bodies are empty.
 */
using UnityEngine;

public class GameplayMenuTransition : MonoBehaviour
{
    [SerializeField]
    private ButtonMenusScript m_ButtonMenuController;

    [SerializeField]
    private MenuButtonScript[] m_PanelObjects;

    private int m_CurrentObject;

    void OnEnable ()
    {
    }

    public void HideButton ()
    {
    }
}
