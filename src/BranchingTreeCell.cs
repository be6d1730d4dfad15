/*
 * Sets this cell's UI Image to an icon or a line sprite picked by index, and for icon cells shows
 * a text popup while the pointer is over it. InitIcon or InitLine sets the sprite first. On enter
 * the popup clones the m_messageText template under this cell, and on exit that clone is
 * destroyed. Both steps are skipped for fully transparent images and for line cells.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BranchingTreeCell : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    GameObject m_messageText;

    [SerializeField]
    GameObject m_row;

    [SerializeField]
    Sprite[] m_icons;

    [SerializeField]
    Sprite[] m_lines;

    GameObject m_messagePlaceHolder;

    bool isLineLayer = false;
    string m_message;


    public void InitIcon(int imageId, string mouseOverMessage = null)
    {
        this.gameObject.GetComponent<Image>().sprite = m_icons[imageId];

        // Passing null leaves m_message as it was, so a re-initialised cell keeps its earlier
        // hover text.
        if (mouseOverMessage != null)
        {
            m_message = mouseOverMessage;
        }
    }
    public void InitLine(int lineId)
    {
        this.gameObject.GetComponent<Image>().sprite = m_lines[lineId];
        isLineLayer = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (this.gameObject.GetComponent<Image>().color.a != 0 && isLineLayer == false)
        {
            GameObject messageText = Instantiate(m_messageText.gameObject);
            messageText.transform.SetParent(this.gameObject.transform, false);
            messageText.SetActive(true);
            
            messageText.GetComponent<Text>().text = m_message;

            m_messagePlaceHolder = messageText;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (this.gameObject.GetComponent<Image>().color.a != 0 && isLineLayer == false)
        {
            Destroy(m_messagePlaceHolder);
        }
    }
}
