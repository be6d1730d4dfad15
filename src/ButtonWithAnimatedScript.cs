/*
 * Swaps a button between its normal and hovered visuals on pointer enter and exit, and plays a
 * hover sound when the button can be clicked. It also offers a handler that closes any open popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonWithAnimatedScript : MonoBehaviour {

    [SerializeField]
    private GameObject m_ButtonText;
    [SerializeField]
    private GameObject m_Button;
    [SerializeField]
    private GameObject m_HoveredButton;

    /// <summary>
    /// Resets to the unhovered look each time the object is enabled, so a button hidden while
    /// hovered does not come back showing the hover visuals.
    /// </summary>
    private void OnEnable()
    {
        HoveredFunction(false);
    }

    void Start()
    {
        // The hover listeners are added at runtime through a new EventTrigger, so none need to be
        // set in the inspector.
        EventTrigger _trigger = gameObject.AddComponent<EventTrigger>();

        //POINTERENTER LISTENER
        EventTrigger.Entry _EnterEntry = new EventTrigger.Entry();
        _EnterEntry.eventID = EventTriggerType.PointerEnter;
        _EnterEntry.callback.AddListener((eventData) => { HoveredFunction(true); });
        _trigger.triggers.Add(_EnterEntry);

        //POINTEREXIT LISTENER
        EventTrigger.Entry _ExitEntry = new EventTrigger.Entry();
        _ExitEntry.eventID = EventTriggerType.PointerExit;
        _ExitEntry.callback.AddListener((eventData) => { HoveredFunction(false); });
        _trigger.triggers.Add(_ExitEntry);

    }

    private void HoveredFunction(bool _isEntered)
    {
        if (_isEntered)
        {
            m_Button.SetActive(false);
            m_HoveredButton.SetActive(true);
            m_ButtonText.SetActive(true);

            // Requires a Button on the same object; the sound is skipped when it is not
            // interactable, while the visuals still change.
            if (gameObject.GetComponent<Button>().IsInteractable())
                ObriTro.Service.Get<SoundService>().PlayOneShot("MouseHoverButton", null, 0.35f);
        }
        else
        {
            m_Button.SetActive(true);
            m_HoveredButton.SetActive(false);
            m_ButtonText.SetActive(false);
        }
    }
    public void ForceCloseAnyPopup()
    {
        Debug.Log("Close!");
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        VNManager.Instance.ChangePopup(VNUIManager.VNPopupScreen.NONE);
    }
}
