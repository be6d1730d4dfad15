using UnityEngine;

public class ChapterSixCGTen : VNBackgroundControl
{
    [SerializeField] private SkeletonAnimation m_SkeletonAnimation = null;
	// Use this for initialization
	void Start () {
		// Without a skeleton no events are forwarded; this scene only relays Spine events to
		// HandleEvent.
		if(m_SkeletonAnimation != null)
        {
            m_SkeletonAnimation.state.Event += HandleEvent;
        }
	}
	
	// Update is called once per frame
	void Update () {
        
    }
}
