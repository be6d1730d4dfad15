/*
 * Plays the configured skeleton animations in order on track 0 at start: the first replaces
 * whatever is playing, the rest are queued with no delay, and only the last may loop.
 */
using UnityEngine;

[RequireComponent(typeof(SkeletonAnimation))]
public class AnimationSequence : MonoBehaviour {

	[SerializeField]
	private SkeletonAnimation skeletonAnimation;
	[SerializeField]
	private string[] animationNames;
	[SerializeField]
	private bool isLastAnimationLooping;

	void Start(){
		skeletonAnimation = GetComponent<SkeletonAnimation> ();
		Init ();
	}

	private void Init(){
		for (int i = 0; i < animationNames.Length; i++) {
			if (i == 0) {
				skeletonAnimation.state.SetAnimation (0, animationNames[i], false);
			} else {
				bool isLooping = false;
				if(i == animationNames.Length - 1){
					isLooping = isLastAnimationLooping;
				}
				skeletonAnimation.state.AddAnimation (0, animationNames[i], isLooping, 0);
			}
		}
	}

}
