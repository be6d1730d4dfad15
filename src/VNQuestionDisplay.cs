/*
 * Shows a choice question. Init clones a template button for each choice and stacks the clones
 * vertically. A click on any QuestionButton arrives through the static ClickedAction event; the
 * chosen index goes to VNManager and the display destroys itself. Event subscriptions last from
 * OnEnable to OnDisable. When the button group is hidden, FinishSentenceAction reveals it, and
 * until then a background click advances the script.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityExtensions;
public class VNQuestionDisplay : MonoBehaviour
{
    [SerializeField] private GameObject m_questionChoiceTemplate;
    [SerializeField] private GameObject m_buttonsParent;

    private VNQuestion m_currentQuestion;

    public string CurrDict { get; set; }

    [SerializeField] private Canvas m_CanvasComponent;

    private void OnEnable()
    {
        VNUIManager.m_CurrentQuestionCanvas = this.gameObject;
        m_CanvasComponent.worldCamera = Camera.main;
        QuestionButton.ClickedAction += OnClick;
        VNUIManager.FinishSentenceAction += TransitionTaskCompleted;
    }

    private void OnDisable()
    {
        QuestionButton.ClickedAction -= OnClick;
        VNUIManager.FinishSentenceAction -= TransitionTaskCompleted;
    }

    public void Init(VNQuestion question)
    {
        var template_rect = m_questionChoiceTemplate.GetComponent<RectTransform>();
        this.m_currentQuestion = question;
        int choiceCount = question.getChoiceAmount();
        // The first choice sits half the stack height up: with 3 choices 60 high, it starts at 60,
        // and each later choice is one height plus 8 padding lower (60, -8, -76).
        float start_position_y = (choiceCount - 1) * (template_rect.sizeDelta.y / 2);

        float newY = 0f;    // new y Position after calculating the size of the "questionChoice"
        float padding = 8f; // Change How far away each choice Element is
        GameObject choiceObject;

        for (int i = 0; i < question.getChoiceAmount(); i++)
        {
            if (i != 0)
            {
                start_position_y = newY;   // Otherwise upper Choice will stay and down choice will also get overlapped
            }

            choiceObject = Instantiate(m_questionChoiceTemplate, new Vector2(m_questionChoiceTemplate.transform.localPosition.x, start_position_y), Quaternion.identity);

            choiceObject.transform.SetParent(m_buttonsParent.transform, false);

            choiceObject.GetComponentInChildren<Text>().text = question.choices[i].choiceText;
            // The loop index becomes the id that ClickedAction carries back to OnClick.
            choiceObject.GetComponentInChildren<QuestionButton>().id = i;

            newY = start_position_y - template_rect.sizeDelta.y - padding;
        }
        base.gameObject.transform.GetChild(2).gameObject.SetActive(false);
    }

    private void Update()
    {

    }

    private void OnClick(params object[] param)
    {
        // param[0] is the choice index assigned in Init.
        int id = (int)param[0];

        VNManager.Instance.QuestionChoose(id, this.m_currentQuestion);
        VNUIManager.m_CurrentQuestionCanvas = null;
        // Destroying the object triggers OnDisable, which removes both event handlers.
        Destroy(this.gameObject);
    }

    public void BackgroundClick()
    {
        // While the choices are hidden, a background click advances the script instead of
        // selecting a choice.
        if (!m_buttonsParent.activeSelf)
        {
            VNManager.Instance.NextCommandReceived();
        }
    }

    public void TransitionTaskCompleted(params object[] param)
    {
        if (!m_buttonsParent.activeSelf)
        {
            m_buttonsParent.SetActive(true);
        }
    }
}
