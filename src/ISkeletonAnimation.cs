/*
 * Contract for Spine skeleton components: bone-update events, LateUpdate and Skeleton access.
 */
using UnityEngine;
using Spine;

public interface ISkeletonAnimation {
    event UpdateBonesDelegate UpdateLocal;
    event UpdateBonesDelegate UpdateWorld;
    event UpdateBonesDelegate UpdateComplete;

    void LateUpdate();

    Skeleton Skeleton { get; }
}
