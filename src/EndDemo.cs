/*
 * Controls an end-of-demo panel. Escape closes it once its fade has finished, and the closing fade
 * leads to a scene restart. FinishAnimating clears the busy flag each time. Its first call only
 * marks the panel opened, and any later call restarts through SceneService.
 */
using UnityEngine;
using UnityEngine.UI;

using ObriTro;

public class EndDemo : MonoBehaviour
{
    [SerializeField]
    Color[] m_FontColors;

    [SerializeField]
    Text m_SurveyLink;

    [SerializeField]
    TweenFade m_fadeScript;

    bool isOpened = false;
    bool isAnimating = true;

    void Update()
    {
        if (!isAnimating)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
            }
        }
        
    }

    public void Close()
    {
        m_fadeScript.isInverse = true;
        m_fadeScript.enabled = true;
        isAnimating = true;
    }
    public void FinishAnimating() { isAnimating = false;
        if (isOpened)
            Service.Get<SceneService>().Restart(string.Empty);
        isOpened = true;
    }
    

    public void OpenWebsite(string _WhatWebsite)
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1, 1, 128);
        Application.OpenURL(_WhatWebsite);
    }

    /// <summary>
    /// Index 1 of m_FontColors is the hover colour and index 0 the normal one, so the array needs
    /// at least two entries.
    /// </summary>
    public void SurveyLinkHover(bool _isEntered)
    {
        if (_isEntered)
        {
            m_SurveyLink.color = m_FontColors[1];
        }
        else
        {
            m_SurveyLink.color = m_FontColors[0];
        }
    }
}
