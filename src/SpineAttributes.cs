/*
 * Property attributes that mark serialized fields as naming Spine slots, skins, animations, bones
 * or atlas regions. Each carries a startsWith string and a dataField string, both empty by
 * default. SpineSlot also has a containsBoundingBoxes flag. SpineBone adds static helpers that
 * look a bone up by name.
 */
using UnityEngine;
using Spine;

public class SpineSlot : PropertyAttribute {
    public bool containsBoundingBoxes = false;
	public string startsWith = string.Empty;
	public string dataField = string.Empty;
	public SpineSlot (string startsWith = "", string dataField = "", bool containsBoundingBoxes = false) {
		this.startsWith = startsWith;
		this.dataField = dataField;
        this.containsBoundingBoxes = containsBoundingBoxes;
	}
}
	
public class SpineSkin : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;
	public SpineSkin (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}
	
public class SpineAnimation : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;
	public SpineAnimation (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}

public class SpineBone : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;
	public SpineBone (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
	
	/// <summary>
	/// Returns null while the renderer has no skeleton, and otherwise the bone found by name on
	/// that live skeleton.
	/// </summary>
	static public Bone GetBone (string boneName, SkeletonRenderer renderer) {
		if (renderer.skeleton == null) return null;
		return renderer.skeleton.FindBone(boneName);
	}
	
	/// <summary>
	/// Looks the bone up in the asset's skeleton data rather than on a live skeleton, so it needs
	/// no renderer.
	/// </summary>
	static public BoneData GetBoneData (string boneName, SkeletonDataAsset skeletonDataAsset) {
		SkeletonData skeletonData = skeletonDataAsset.GetSkeletonData(true);
		return skeletonData.FindBone(boneName);
	}
}

public class SpineAtlasRegion : PropertyAttribute {
}
