/*
 * Plays a sprite sequence on this object's Image, one frame every m_SecondsForNextFrame seconds,
 * restarting on each enable. Forward playback starts at frame 0; looping wraps forever, for
 * example 0,1,2,0 with three frames. Non-looping and reverse playback stop on the last frame they
 * reach and then disable the component. Reverse ignores m_isLooping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIFrameByFrameAnimation : MonoBehaviour 
{
	[SerializeField]
	private Sprite[] m_Frames;

	[SerializeField]
	private float m_SecondsForNextFrame;

	private int m_CurrentFrame;
	private Image m_Image;

	public bool m_isReverse;

	public bool m_isLooping;

	private void OnEnable()
	{
		if (m_Image == null)
		{
			m_Image = gameObject.GetComponent<Image>();

		}
		// Disabling a component does not stop its coroutines, so a run left from before is stopped
		// by name before a new one starts. That prevents two runs stepping the frames at once.
		StopCoroutine("AnimationProcess");
		StartCoroutine("AnimationProcess");
	}

	IEnumerator AnimationProcess()
	{
		if (!m_isReverse) 
		{
			if (m_isLooping) 
			{
				m_CurrentFrame = 0;
				UpdateFrame (m_CurrentFrame);
				while (true) 
				{
					yield return new WaitForSeconds (m_SecondsForNextFrame);
					if (m_CurrentFrame < m_Frames.Length - 1) {
						m_CurrentFrame += 1;
					} else {
						m_CurrentFrame = 0;
					}
					UpdateFrame (m_CurrentFrame);
				}
			} 
			else 
			{
				m_CurrentFrame = 0;
				UpdateFrame(m_CurrentFrame);
				while(true)
				{
					yield return new WaitForSeconds(m_SecondsForNextFrame);
					if(m_CurrentFrame < m_Frames.Length - 1)
					{
						m_CurrentFrame += 1;
					}
					else
					{
						break;
					}
					UpdateFrame(m_CurrentFrame);
				}
			}
		}
		else
		{
				m_CurrentFrame = m_Frames.Length - 1;
				UpdateFrame(m_CurrentFrame);
				while(true)
				{
					yield return new WaitForSeconds(m_SecondsForNextFrame);
					if(m_CurrentFrame != 0)
					{
						m_CurrentFrame--;
					}
					else
					{
						break;
					}
					UpdateFrame(m_CurrentFrame);
				}
		}
		
		// Only the non-looping and reverse paths reach this. Enabling the component again replays
		// them.
		enabled = false;
	}

	private void UpdateFrame(int _WhichFrame)
	{
		m_Image.sprite = m_Frames[_WhichFrame];
	}
}
