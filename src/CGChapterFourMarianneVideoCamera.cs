/*
 * Plays a Spine animation in three stages and turns its animation events into sound. Start plays
 * the intro and idle and routes every skeleton event to HandleEvent. The states then swap the
 * animation, while events named in the clips start or stop two looping AudioSources and fire
 * one-shot effects through SoundService. Each state unlocks its own numbered gallery key.
 */
using UnityEngine;
using ObriTro;
using Spine;


public class CGChapterFourMarianneVideoCamera : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation 	m_SkeletonAnimation;
	[SerializeField]
	private AudioSource			m_staticSource;
	[SerializeField]
	private AudioSource			m_rattleSource;

	#region Use this for initialization
	void Start ()
	{
		if(m_SkeletonAnimation != null)
		{
			m_SkeletonAnimation.gameObject.SetActive(true);
			m_SkeletonAnimation.state.SetAnimation(0, "Scene0101Initial", false);
			m_SkeletonAnimation.state.AddAnimation(0, "Scene0102Idle", true, 0f);
		}
		// From here on, every event fired by any clip on this skeleton calls HandleEvent,
		// including those in the clips queued by changeState.
		m_SkeletonAnimation.state.Event += HandleEvent;
	}
	#endregion
	#region Update is called once per frame
	void Update ()
	{
	}
	#endregion
	#region Override function to initialize scene with the root node state.
	public override void changeState(int state)
	{
		if(state != m_state)
		{
			base.changeState(state);
		}
		
		switch(state)
		{
			case 1:
				{
					m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
					m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0f);
					if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter4/CGChapterFourMarianneVideoCamera1"))
					{
						GameUtility.GetGameData().setGalleryUnlocked("CGChapter4/CGChapterFourMarianneVideoCamera1");
					}
				}
				break;
			case 2:
				{
					m_SkeletonAnimation.state.SetAnimation(0, "Scene0301Initial", false);
					// Both clips here are non-looping, so the second plays once after the first
					// and track 0 then stays on it.
					m_SkeletonAnimation.state.AddAnimation(0, "Scene0401Initial", false, 0f);
					if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter4/CGChapterFourMarianneVideoCamera2"))
					{
						GameUtility.GetGameData().setGalleryUnlocked("CGChapter4/CGChapterFourMarianneVideoCamera2");
					}
				}
				break;
		}
	}
	#endregion
	#region Click actions for storyboard animations.
	public override void action_1()
	{
		changeState(1);
	}
	public override void action_2()
	{
		changeState(2);
	}
	public override void HandleEvent (Spine.AnimationState state, int trackIndex, Spine.Event e)  
	{
		// Event names are expected in the form prefix_name, so sfx_cameradrop splits into sfx and
		// cameradrop. Any parts after the second are ignored.
		string[] args = e.Data.Name.Split(new char[] {'_'});
		
		// A name with no underscore gives a single element and is skipped here.
		if(args == null || args.Length < 2)
		{
			return;
		}
		// Only events whose prefix is exactly sfx make any sound. The checks below are separate
		// ifs, so at most one of them matches a given name.
		if(args[0].CompareTo("sfx") == 0)
		{
			if(args[1] == "cameradrop")
			{		
				Service.Get<SoundService>().PlayOneShot("CameraDropSFX");
			}
			
			if(args[1] == "ghost")
			{
				// Clip and volume are set each time the event fires, so the loop takes the
				// sound-effects volume current at that moment and does not follow later changes.
				m_rattleSource.clip = Service.Get<SoundService>().getUIClip("GhostPhoneStaticSFX");
				m_rattleSource.volume = Service.Get<SoundService>().GetSoundEffectsVolume;
				m_rattleSource.loop = true;
				m_rattleSource.Play();
			}
			if(args[1] == "ghostscream")
			{
				Service.Get<SoundService>().PlayOneShot("GhostWailSFX");
			}
			if(args[1] == "ghoststop")
			{
				m_rattleSource.Stop();
			}
			if(args[1] == "staticloop")
			{
				m_staticSource.clip = Service.Get<SoundService>().getUIClip("BaseNoiseSFX");
				m_staticSource.volume = Service.Get<SoundService>().GetSoundEffectsVolume;
				m_staticSource.loop = true;
				m_staticSource.Play();
			}
			if(args[1] == "staticglitch1")
			{
				// Random.value lies between 0 and 1, so each glitch event picks either noise clip
				// with about even odds.
				if (UnityEngine.Random.value <= 0.5f)
					Service.Get<SoundService>().PlayOneShot("GlitchNoise1SFX");
				else
					Service.Get<SoundService>().PlayOneShot("GlitchNoise2SFX");
			}
			if(args[1] == "staticstop")
			{
				m_staticSource.Stop();
			}

		}
	}
	#endregion
}
