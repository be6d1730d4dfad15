using UnityEngine;
using System.Collections.Generic;

/// <summary>This component will create a hidden shadow copy of the Ragdoll, but using kinematics and a Main Constraint bone. Use this when an active Ragdoll needs a kinematic, non-physics M.C copy of itself.</summary>
public class SkeletonUtilityKinematicShadow : MonoBehaviour {

	/// <summary>This transform will be used as the Parent bone of the cloned Ragdoll. Leave it empty and it will attempt to find its parent automatically.</summary>
	public Transform parent;
	/// <summary>
	/// Maps each shadow bone that has a Rigidbody to the bone of this object with the same
	/// boneName.
	/// </summary>
	Dictionary<Transform, Transform> shadowTable;
	GameObject shadowRoot;
	public bool hideShadow = true;

	void Start () {
		// The clone is taken before this object's joints, rigidbodies and colliders are destroyed,
		// so the shadow keeps the physics setup.
		shadowRoot = Instantiate(gameObject);
		if (hideShadow)
			shadowRoot.hideFlags = HideFlags.HideInHierarchy;
		
		if (parent == null)
			shadowRoot.transform.parent = transform.root;
		else
			shadowRoot.transform.parent = parent;

		shadowTable = new Dictionary<Transform, Transform>();

		// Without this the clone would run its own Start and spawn a shadow of itself, and so on.
		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());

		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;
		
		// World length of this transform's local x unit, e.g. 2 when scaled by 2. The shadow is
		// reset to scale 1, so joint anchors are multiplied to compensate: (0.5,0,0) becomes
		// (1,0,0).
		Vector3 rootSpaceForwardPt = transform.TransformPoint(Vector3.right);
		float scale = Vector3.Distance(transform.position, rootSpaceForwardPt);	
		shadowRoot.transform.localScale = Vector3.one;

		Joint[] shadowJoints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach (Joint joint in shadowJoints) {
			joint.connectedAnchor *= scale;
		}

		//DESTROY
		
		foreach (Joint j in GetComponentsInChildren<Joint>()) {
			// Only the shadow simulates from here on; FixedUpdate copies its bone poses back onto
			// this object.
			Destroy(j);
		}
		
		foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>()) {
			Destroy(r);
		}
		
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			Destroy(c);
		}

		SkeletonUtilityBone[] boneComponents = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();

		// Two bones here sharing a boneName would map to the same shadow bone, and Add would throw
		// on the duplicate key.
		foreach (SkeletonUtilityBone b in GetComponentsInChildren<SkeletonUtilityBone>()) {
			if (b.gameObject == gameObject)
				continue;
			foreach (SkeletonUtilityBone sb in boneComponents) {
				if (sb.GetComponent<Rigidbody>() == null)
					continue;
				if (sb.boneName == b.boneName) {
					shadowTable.Add(sb.transform, b.transform);
					break;
				}
			}
		}
		
		foreach (SkeletonUtilityBone comp in boneComponents)
			Destroy(comp);
	}
	
	void FixedUpdate () {
		// The shadow root needs a Rigidbody, or GetComponent returns null and this throws every
		// physics step.
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);
		
		foreach (KeyValuePair<Transform, Transform> pair in shadowTable) {
			pair.Value.localPosition = pair.Key.localPosition;
			pair.Value.localRotation = pair.Key.localRotation;
		}
	}
}
