/*
 * Drives a Spine character's face by rewriting the atlas region of one mesh attachment per face
 * slot. Start calls IndexAttachments, which records the region data of every default-skin
 * attachment for each FaceComponents slot. It also keeps each slot's first attachment as the mesh
 * to rewrite. ChangeFaceComponentItem copies one recorded region onto that mesh and rebuilds its
 * UVs. The blink and talk coroutines step through region indexes over time, and ChangeEmotion maps
 * an animation's attachment keys onto the same swap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

/// <summary>
/// Copy of one atlas region's UVs, offsets and sizes, plus the attachment name that
/// GetUVIndexFromName matches on.
/// </summary>
internal class AttachmentData  {
	public string Name;
	public float RegionU;
	public float RegionV;
	public float RegionU2;
	public float RegionV2;
	public float regionOffsetX; // Pixels stripped from the bottom left, unrotated.
	public float regionOffsetY; // Pixels stripped from the bottom left, unrotated.
	public float regionWidth; // Unrotated, stripped size.
	public float regionHeight; // Unrotated, stripped size.
	public bool RegionRotate;
	public float regionOriginalWidth; // Unstripped size.
	public float regionOriginalHeight; // Unstripped size.
}

public class testScript : MonoBehaviour {
	SkeletonAnimation skel;
	/// <summary>
	/// Indexed first by FaceComponents value, then by attachment order in the default skin.
	/// </summary>
	List<List<AttachmentData>> m_UVs;
	/// <summary>
	/// One mesh per face component, at the same index as m_UVs; it is rewritten in place rather
	/// than replaced.
	/// </summary>
	List<MeshAttachment> m_MeshAttachment;
	List<Slot> m_Slots;
	[SerializeField]
	TweenFade m_fadeScript;
	/// <summary>
	/// Member names must match skeleton slot names exactly, because slots are found by these
	/// strings. MAX is the component count and the indexing loop bound.
	/// </summary>
	enum FaceComponents {
		EMO = 0,
		LIPS = 1,
		EYEBROWS = 2,
		EYECORNEA = 3,
		EYELIDS = 4,
		EYESCLERA = 5,
		EYEBAG = 6,
		EYELAUGH = 7,
		MAX = 8
	}

	
	// Use this for initialization
	void Start () {
	
		skel = GetComponent<SkeletonAnimation>();
		m_UVs = new List<List<AttachmentData>> ();
		m_MeshAttachment = new List<MeshAttachment> ();
		m_Slots = new List<Slot> ();

		IndexAttachments ();

		// Started by name so StopBlink can stop it with the same string.
		StartCoroutine("NormalBlink");

		ObriTro.Service.Get<SoundService> ().playBGM ("Rebec");
	}
	
	// Update is called once per frame
	void Update () {
		// Test keys: Z and S switch emotions, while X, C and V play one-shot animations on track
		// 0.
		if(Input.GetKeyDown(KeyCode.Z)){
			ChangeEmotion("emotion-12outrage");
		}else if(Input.GetKeyDown(KeyCode.S)){
			ChangeEmotion("emotion-06shy");
		}else if(Input.GetKeyDown(KeyCode.X)){
			skel.state.SetAnimation(0,"front-side1",false);
		}

		if(Input.GetKeyDown(KeyCode.C)){
			skel.state.SetAnimation(0,"side1-side2",false);
		}else if(Input.GetKeyDown(KeyCode.V)){
			skel.state.SetAnimation(0,"side2-front",false);
		}
	}

	IEnumerator NormalBlink() {
		// Closing shows regions 2, 3 and 0. After 0.1 s the reverse pass shows 0, 3, 2 and 1,
		// ending on index 1, the region IndexAttachments gives eyelids.
		List<int> eyeIndexes =new List<int>{1,2,3,0};

		while (true) {
			// The float overload of Random.Range includes both ends, so a blink starts every 2.55
			// to 5 seconds.
			yield return new WaitForSeconds(Random.Range(2.55f,5f));
			for (int i=1; i<eyeIndexes.Count; i++) {
				ChangeFaceComponentItem (FaceComponents.EYELIDS, eyeIndexes [i]);
				yield return new WaitForFixedUpdate ();
			}

			yield return new WaitForSeconds (.1f);

			for (int i=eyeIndexes.Count-1; i>=0; i--) {
				ChangeFaceComponentItem (FaceComponents.EYELIDS, eyeIndexes [i]);
				yield return new WaitForFixedUpdate ();
			}
		}
	}

	IEnumerator NormalTalk (float speed,int ttimes) {
		// Each cycle shows regions 2, 3, 2 and 0, each held for speed seconds, and ends on region
		// 0.
		List<int> indexes = new List<int>{0,2,3};
        int times = 0;
        while (times < ttimes) {
            for (int i = 1; i < indexes.Count; i++) {
                ChangeFaceComponentItem(FaceComponents.LIPS, indexes[i]);
                yield return new WaitForSeconds(speed);
            }

            for (int i = indexes.Count - 2; i >= 0; i--) {
                ChangeFaceComponentItem(FaceComponents.LIPS, indexes[i]);
                yield return new WaitForSeconds(speed);
            }
            times++;
        }
	}

    IEnumerator HappyTalk(float speed, int ttimes)
    {
        // Each cycle shows regions 2, 3, 2 and 1 and ends on region 1.
        List<int> indexes = new List<int> { 1, 2, 3 };
       
        int times = 0;
        while (times < ttimes) {
            for (int i = 1; i < indexes.Count; i++) {
                ChangeFaceComponentItem(FaceComponents.LIPS, indexes[i]);
               yield return new WaitForSeconds(speed);
            }

            for (int i = indexes.Count - 2; i >= 0; i--) {
                ChangeFaceComponentItem(FaceComponents.LIPS, indexes[i]);
                yield return new WaitForSeconds(speed);
            }
            times++;
        }
    }
	IEnumerator ShoutTalk (float speed,int ttimes) {
		// Each cycle shows regions 2, 4, 2 and 0, so the lips slot needs at least five regions.
		List<int> indexes = new List<int>{0,2,4};

		int times = 0;
		while (times < ttimes) {
			for (int i=1; i<indexes.Count; i++) {
				ChangeFaceComponentItem (FaceComponents.LIPS, indexes[i]);
				yield return new WaitForSeconds(speed);
			}
			
			for (int i=indexes.Count-2; i>=0; i--) {
				ChangeFaceComponentItem (FaceComponents.LIPS, indexes[i]);
				yield return new WaitForSeconds(speed);
			}
			times++;
		}
	}

	void PlayVoice(int idx){
		ObriTro.Service.Get<SoundService> ().PlayOneShot ("Rebecca/Voice/Lines - Rebecca Gales_"+idx.ToString());
	}

	void StopBlink() {
		// Sets the eyelids to region 0 before stopping, so a blink stopped midway is not left
		// showing an in-between region.
		ChangeFaceComponentItem (FaceComponents.EYELIDS, 0);
		StopCoroutine ("NormalBlink");
	}

	/// <summary>
	/// Copies every recorded field of the chosen region onto the component's mesh, then calls
	/// UpdateUVs so the mesh picks them up. The index must lie within that component's list, or the
	/// list indexer throws.
	/// </summary>
	void ChangeFaceComponentItem(FaceComponents component,int index) {
		m_MeshAttachment [(int)component].RegionU = m_UVs [(int)component] [index].RegionU;
		m_MeshAttachment [(int)component].RegionV = m_UVs [(int)component] [index].RegionV;
		m_MeshAttachment [(int)component].RegionU2 = m_UVs [(int)component] [index].RegionU2;
		m_MeshAttachment [(int)component].RegionV2 = m_UVs [(int)component] [index].RegionV2;
		m_MeshAttachment [(int)component].regionOffsetX = m_UVs [(int)component] [index].regionOffsetX;
		m_MeshAttachment [(int)component].regionOffsetY = m_UVs [(int)component] [index].regionOffsetY;
		m_MeshAttachment [(int)component].regionWidth = m_UVs [(int)component] [index].regionWidth;
		m_MeshAttachment [(int)component].regionHeight = m_UVs [(int)component] [index].regionHeight;
		m_MeshAttachment [(int)component].RegionRotate = m_UVs [(int)component] [index].RegionRotate;
		m_MeshAttachment [(int)component].regionOriginalWidth = m_UVs [(int)component] [index].regionOriginalWidth;
		m_MeshAttachment [(int)component].regionOriginalHeight = m_UVs [(int)component] [index].regionOriginalHeight;
		m_MeshAttachment [(int)component].UpdateUVs ();
	}

	/// <summary>
	/// Returns the position of the first region whose name matches. An unknown slot or name both
	/// give 0, the first region, instead of an error.
	/// </summary>
	int GetUVIndexFromName(int slotID,string name){
		if (slotID >= m_UVs.Count) {
			return 0;
		}
		for (int i=0; i<m_UVs[slotID].Count; i++) {
			if(m_UVs[slotID][i].Name == name){
				return i;
			}
		}

		return 0;
	}

	public void ChangeEmotion(string emotionName){
		Spine.Animation anim = skel.state.Data.skeletonData.FindAnimation (emotionName);
		foreach(Timeline t in anim.Timelines){
			// Only attachment keys are used; all other timeline types are skipped.
			if(t is AttachmentTimeline){
				AttachmentTimeline atTimeline = (AttachmentTimeline)t;
				if(atTimeline.SlotIndex >= skel.skeleton.Slots.Count) {
					Debug.LogError("trying to set slot that does not exist.");
					continue;
				}

				Slot currentSlot = skel.skeleton.Slots.Items[atTimeline.SlotIndex];
				int currentSlotID = 0;
				try {
					// The slot name must parse as a FaceComponents member. Otherwise Enum.Parse
					// throws, and the slot is logged and skipped.
					currentSlotID = (int) System.Enum.Parse(typeof(FaceComponents),currentSlot.data.Name);
				}catch(System.Exception e){
					Debug.LogError( e.ToString()+" || trying to set face component to slots that does not exists in FaceComponenets: " + currentSlot.data.name);
					continue;
				}

				// Only the first key's attachment name is read, and an empty name clears the slot.
				if (string.IsNullOrEmpty(atTimeline.AttachmentNames[0])){
					currentSlot.attachment = null;
					continue;
				}

				// A slot cleared by an earlier emotion gets its mesh back before the region is
				// set.
				if(currentSlot.attachment == null){
					currentSlot.attachment = m_MeshAttachment[currentSlotID];
				}
				ChangeFaceComponentItem((FaceComponents)currentSlotID,GetUVIndexFromName(currentSlotID,atTimeline.AttachmentNames[0]));
			}
		}
	}

	void IndexAttachments() {
		// Runs in enum order, so list positions match the FaceComponents values the other methods
		// index with.
		for	(int j=0; j<(int)FaceComponents.MAX; j++) {
			m_Slots.Add(skel.skeleton.FindSlot (((FaceComponents)j).ToString()));
			List<Attachment> attachments = new List<Attachment> ();
			int slotIndex = skel.skeleton.FindSlotIndex(((FaceComponents)j).ToString());
			Debug.LogError(((FaceComponents)j).ToString());
			List<AttachmentData> m_UVsChild = new List<AttachmentData> ();
			// Each attachment found must be a MeshAttachment backed by an AtlasRegion, and the
			// slot must have at least one. The loop below dereferences both, and attachments[0] is
			// indexed.
			skel.skeleton.data.defaultSkin.FindAttachmentsForSlot (slotIndex, attachments);
			
			
			foreach (Attachment attachment in attachments) {
				MeshAttachment customAttachment = attachment as MeshAttachment;
				AtlasRegion tmpReg = customAttachment.RendererObject as AtlasRegion;
				AttachmentData newTmpAtt = DataFromRegion(tmpReg);
				
				newTmpAtt.Name = attachment.Name;
				m_UVsChild.Add(newTmpAtt);
			}
			
			m_UVs.Add(m_UVsChild);
			
			// The first attachment becomes the mesh whose region is rewritten for this component.
			m_MeshAttachment.Add(attachments[0] as MeshAttachment);

            // Eyelids and lips both start on their second frame.
            if (j==(int)FaceComponents.EYELIDS || j==(int)FaceComponents.LIPS)
            {
                m_Slots[j].attachment = attachments[0];
                ChangeFaceComponentItem((FaceComponents)j, 1);
            }
		}

	}

	/// <summary>
	/// Copies the region's values out, so later rewrites of the shared mesh leave the stored set
	/// intact.
	/// </summary>
	AttachmentData DataFromRegion (AtlasRegion tmpRegion) {
		AttachmentData tmpUVs = new AttachmentData ();
		
		tmpUVs.RegionU = tmpRegion.u;
		tmpUVs.RegionU2 = tmpRegion.u2;
		tmpUVs.RegionV = tmpRegion.v;
		tmpUVs.RegionV2 = tmpRegion.v2;
		tmpUVs.regionOffsetX = tmpRegion.offsetX;
		tmpUVs.regionOffsetY = tmpRegion.offsetY;
		tmpUVs.regionWidth = tmpRegion.width;
		tmpUVs.regionHeight = tmpRegion.height;
		tmpUVs.regionOriginalWidth = tmpRegion.originalWidth;
		tmpUVs.regionOriginalHeight = tmpRegion.originalHeight;
		
		tmpUVs.RegionRotate = tmpRegion.rotate;
		
		return tmpUVs;
	}
}
