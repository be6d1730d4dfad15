/*
 * Loops a SpriteRenderer through m_Frames, one frame every m_SecondsForNextFrame seconds. OnEnable
 * caches the renderer once and restarts AnimationProcess by name, so each enable starts again from
 * frame 0.
 */
using UnityEngine;
using System.Collections;

public class FrameByFrameAnimation : MonoBehaviour
{
    [SerializeField]
    private Sprite[] m_Frames;

    [SerializeField]
    private float m_SecondsForNextFrame;

    private int m_CurrentFrame;

    private SpriteRenderer m_SpriteRenderer;

    public FrameByFrameAnimation ()
    {
    }

    void OnEnable ()
    {
        if (m_SpriteRenderer == null)
        {
            m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        }

        StopCoroutine("AnimationProcess");
        StartCoroutine("AnimationProcess");

    }

    IEnumerator AnimationProcess ()
    {
        m_CurrentFrame = 0;
        UpdateFrame(m_CurrentFrame);
        while (true)
        {
            yield return new WaitForSeconds(m_SecondsForNextFrame);
            // Wraps after the last frame, so three frames show 0, 1, 2, 0, 1, ...; an empty
            // m_Frames makes the first UpdateFrame throw.
            if (m_CurrentFrame < m_Frames.Length - 1)
            {
                m_CurrentFrame++;
            }
            else
            {
                m_CurrentFrame = 0;
            }
            UpdateFrame(m_CurrentFrame);
        }

    }

    void UpdateFrame (int _WhichFrame)
    {
        m_SpriteRenderer.sprite = m_Frames[_WhichFrame];
    }

}
