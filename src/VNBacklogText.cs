/*
 * Fills a scrolling backlog panel with one UI object per dialogue line each time the panel is
 * enabled. Init takes a reference to the manager's backlog list, clones a template for each entry
 * by its type, then clears that same list. Each opening therefore adds only lines recorded since
 * the last one, while earlier objects stay in textObjects. The total is held at MAX_BACKLOG_LINES
 * by destroying the oldest objects or dropping the oldest new entries. A coroutine then scrolls to
 * the newest line, and Escape or right-click closes the popup through the manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using ObriTro;

public class VNBacklogText : MonoBehaviour {
    public static int MAX_BACKLOG_LINES = 300;
    [SerializeField]
    GameObject m_backlogText;
    [SerializeField]
    GameObject m_backlogSpeechText;
    [SerializeField]
    GameObject m_ChapterSeparator;
    [SerializeField]
    GameObject m_backlogTextPanel;
    [SerializeField]
    ScrollRect m_ScrollRectMaster;

    List<GameObject> textObjects = new List<GameObject>();

    void OnEnable()
    {
        Init();
    }

    public void Init()
    {
        // This is the manager's list itself, not a copy, so the Clear at the end of
        // InstantiatePanelTexts empties both.
        dialogDictCache = VNManager.Instance.m_dialogDict;
        
        InstantiatePanelTexts();
        
        m_backlogText.SetActive(false);
        m_backlogSpeechText.SetActive(false);
        m_ChapterSeparator.SetActive(false);

        StartCoroutine(MoveToEnd());
    }

    IEnumerator MoveToEnd()
    {
        // Waiting for the end of the frame lets the layout include the new children before the
        // view is moved; 0 is the bottom, where the newest lines are.
        yield return new WaitForEndOfFrame();
        m_ScrollRectMaster.verticalNormalizedPosition = 0;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
        {
            ClosePanel();
        }
    }

    public void ClosePanel()
    {
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        VNManager.Instance.ChangePopup(VNUIManager.VNPopupScreen.NONE);
    }

    public List<VNBackLogData> dialogDictCache;
    void InstantiatePanelTexts()
    {
        // With 350 new entries, every existing object is destroyed and the oldest 50 entries are
        // removed, leaving 300.
        if (dialogDictCache.Count >= MAX_BACKLOG_LINES)
        {
            DestroyAllBacklogObjects();
            dialogDictCache.RemoveRange(0, dialogDictCache.Count - MAX_BACKLOG_LINES);
        }
        else
        {
            // With 250 objects kept and 80 new entries, the total of 330 exceeds 300, so the
            // oldest 30 objects are destroyed.
            var newBacklogEntries = dialogDictCache.Count + textObjects.Count;
            if (newBacklogEntries > MAX_BACKLOG_LINES)
            {
                var entriesToRemove = newBacklogEntries - MAX_BACKLOG_LINES;
                for (int i = 0; i < entriesToRemove; i++)
                {
                    GameObject.Destroy(textObjects[i]);
                }

                textObjects.RemoveRange(0, entriesToRemove);
            }
        }

        // Templates are activated so the clones start active; Init deactivates them again
        // afterwards.
        m_backlogText.SetActive(true);
        m_backlogSpeechText.SetActive(true);
        m_ChapterSeparator.SetActive(true);
        foreach (var backlogLine in dialogDictCache)
        {
            GameObject newBacklog;
            switch (backlogLine.type)
            {
                case VNBackLogData.Type.Speech:
                    newBacklog = Instantiate(m_backlogSpeechText, new Vector2(0, 0), Quaternion.identity);
                    newBacklog.GetComponent<VNBacklogSpeechScript>().Init(backlogLine);
                    break;
                case VNBackLogData.Type.ChangeChapter:
                    newBacklog = Instantiate(m_ChapterSeparator, new Vector2(0, 0), Quaternion.identity);
                    break;
                case VNBackLogData.Type.Question:
                case VNBackLogData.Type.Narration:
                default:
                    newBacklog = Instantiate(m_backlogText, new Vector2(0, 0), Quaternion.identity);
                    newBacklog.GetComponent<Text>().text = backlogLine.text;
                    break;

            }
            newBacklog.transform.SetParent(m_backlogTextPanel.transform, false);
            
            textObjects.Add(newBacklog);
        }

        m_backlogText.SetActive(false);
        m_backlogSpeechText.SetActive(false);

        VNManager.Instance.m_dialogDict.Clear();
    }

    public void DestroyAllBacklogContent()
    {
        DestroyAllBacklogObjects();

        // dialogDictCache stays null until Init has run.
        if (dialogDictCache != null)
            dialogDictCache.Clear();
    }

    private void DestroyAllBacklogObjects()
    {
        foreach (var text in textObjects)
        {
            GameObject.Destroy(text);
        }

        textObjects.Clear();
    }
}
