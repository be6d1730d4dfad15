/*
 * Null-tolerant helpers on a legacy Animation component for playing backwards, at a speed
 * multiplier, looped, or to completion. The ToEnd variants wrap a per-frame polling iterator in a
 * Task and return its UntilDone coroutine, which a caller can yield on until the Animation stops
 * playing. Speed and time changes are made on the AnimationStates themselves and persist until
 * Reset or another helper overwrites them.
 */
using UnityEngine;
using System.Collections;
using ObriTro;

namespace UnityExtensions
{
	public static class AnimationExtensions {
		
		public static void Reverse(this Animation animation, string name = "")
		{
			if(animation != null)
			{
				foreach(AnimationState state in animation)
				{
					// Starting each state at its length with speed -1 plays it back to time zero,
					// so a 1.5 s clip takes 1.5 s to rewind. The negative speed stays until Reset.
					state.time = state.length;
					state.speed = -1.0f;
				}
                if (name != string.Empty)
                {
                    animation.Play(name);
                }
                else
                {
                    animation.Play();
                }
                
			}
		}
		
		public static void PlayWithSpeedup(this Animation animation, float speedMul, string name = "")
		{
			if(animation != null)
			{
				foreach(AnimationState state in animation)
				{
					state.speed = 1.0f * speedMul;
				}
                // If the animation is already playing, the new speed applies to the running clip
                // and there is no restart.
                if (animation.isPlaying)
                {
                    return;
                }
				
                if (name != string.Empty)
                {
                    animation.Play(name);
                }
                else
                {
                    animation.Play();
                }
			}
		}
		
		public static void Reset(this Animation animation)
		{
			if(animation != null)
			{
				// Rewinds the states and restores normal speed, but does not stop or start
				// playback.
				foreach(AnimationState state in animation)
				{
					state.time = 0;
					state.speed = 1.0f;
				}
			}
		}
		
		public static void JumpToEnd(this Animation animation)
		{
			if(animation != null)
			{
				foreach(AnimationState state in animation)
				{
					// Speed is left as it was, so a state reversed earlier jumps to its end and
					// still plays backwards.
					state.time = state.length;
				}
			}
		}
		
		public static void TryPlayClip(this Animation animation, string clipName)
		{
			if(animation != null)
			{
				if(clipName != string.Empty)
				{
					AnimationState state = animation[clipName];
					// A name with no matching state is ignored instead of being passed to Play.
					if(state != null)
					{
						animation.Play(clipName);
					}
				}
                else
                {
                    animation.Play();
                }
			}
		}
		
		public static void Loop(this Animation animation, string clipName = "")
		{
			if(animation != null)
			{
				if(clipName != string.Empty)
				{
					AnimationState state = animation[clipName];
					if(state != null)
					{
						state.wrapMode = WrapMode.Loop;
						animation.Play(clipName);
					}
				}
                else
                {
                    animation.clip.wrapMode = WrapMode.Loop;
                    animation.Play();
                }
			}
		}
		
		public static Coroutine PlayAnimationToEnd(this Animation animation, string clipName = "", bool startNow = false, MonoBehaviour monoClass = null)
		{
			// monoClass is passed to Task.Create as its owner, and the returned coroutine
			// completes when PlayTillEnd finishes.
			return Task.Create(monoClass, animation.PlayTillEnd(clipName, startNow), true).UntilDone;;
		}
		
		private static IEnumerator PlayTillEnd(this Animation animation, string clipName = "", bool startNow = false)
		{
			// A null or inactive Animation ends the wait at once, and so does a named clip that
			// does not exist.
			if(animation == null || !animation.gameObject.activeSelf)
			{
				yield break;
			}
			if(startNow)
			{
                if (clipName != string.Empty)
                {
                    AnimationState animState = animation[clipName];
                    if (animState != null)
                    {
                        animation.Play(clipName);
                    }
                    else
                    {
                        yield break;
                    }
                }
                else
                {
                    animation.Play();
                }
			}
			// Polls once per frame; the null check also ends the wait if the Animation is
			// destroyed meanwhile. With startNow false, the method only waits for whatever is
			// already playing.
			while(animation != null && animation.isPlaying)
			{
				yield return null;
			}
		}
		
		public static Coroutine PlaySpeedUpAnimationToEnd(this Animation animation, string clipName = "", bool startNow = false, float speedUp = 1.0f, MonoBehaviour monoClass = null)
		{
			return Task.Create(monoClass, animation.PlaySpeedupTillEnd(clipName, startNow, speedUp), true).UntilDone;;
		}
		
		private static IEnumerator PlaySpeedupTillEnd(this Animation animation, string clipName = "", bool startNow = false, float speedUp = 1.0f)
		{
			if(animation == null || !animation.gameObject.activeSelf)
			{
				yield break;
			}
			if(startNow)
			{
				if(clipName != string.Empty)
				{
					AnimationState animState = animation[clipName];
					if(animState != null)
					{
						// Only the named state is sped up, so a speedUp of 2 plays it at speed 2
						// in half its length. With startNow false, speedUp has no effect.
						animState.speed = 1.0f*speedUp;
						animation.Play(clipName);
					}
					else
					{
						yield break;
					}
				}
				else
				{
					foreach(AnimationState animState in animation)
					{
						animState.speed = 1.0f*speedUp;
					}
					animation.Play();
				}
			}
			while(animation != null && animation.isPlaying)
			{
				yield return null;
			}
		}
	}
}
