/*
 * Shows one backlog line as "name: text" and can replay its voice clip. It subscribes to the sound
 * service's voice-end event so it can turn off its playing animation when its own clip ends, and
 * it unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class VNBacklogSpeechScript : MonoBehaviour 
{
    [SerializeField] private Text m_speechText;
	[SerializeField] private Animator m_animator;

	private VNBackLogData backlogData;

	public void Init(VNBackLogData p_backlogData)
	{
		backlogData = p_backlogData;

		m_speechText.text = "\t\t\t\t"+p_backlogData.name + ": " + backlogData.text;

		ObriTro.Service.Get<SoundService>().PlayVoiceEndEvent += OnPlayVoiceEnd;
	}

	public void OnPlaySoundClicked()
	{
		ObriTro.Service.Get<SoundService>().PlayVoice(backlogData.soundFile,backlogData.ActualCharName);
		m_animator.SetBool("isPlaying",true);
	}

	void OnPlayVoiceEnd(params object[]param)
	{
		if (param != null && param.Length > 0) 
        {
			// Every backlog line receives every end event, so the sound file name in param[0]
			// decides which line stops its animation.
			if((string)param[0] == backlogData.soundFile && m_animator != null)
			{
				m_animator.SetBool("isPlaying",false);
			}
        }
	}

	public void SetHoverBool(bool value)
	{
		m_animator.SetBool("isHovered",value);
	}

	void OnDestroy()
	{
		ObriTro.Service.Get<SoundService>().PlayVoiceEndEvent -= OnPlayVoiceEnd;
	}
}
