// Stand-in for the spine-unity runtime (global namespace, as the callers use it): SkeletonDataAsset,
// SkeletonRenderer, SkeletonAnimation, SkeletonUtilityBone, UpdateBonesDelegate and the Slot.SetColor
// extension. Nothing is drawn. A data asset reads its skeleton from its skeletonJSON file; a renderer
// with no data asset gets a blank one of its own, whose data grows with the names asked for (see
// SkeletonData). SkeletonAnimation starts its serialized _animationName on track 0, advances its
// AnimationState by Time.deltaTime each Update and poses its skeleton, so entries start, complete and
// end in game time. The game's own ISkeletonAnimation lives in the game assembly, above this one, and
// no caller needs SkeletonAnimation to be one; this file gives it the UpdateBonesDelegate type it names.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    // The callers import this namespace; the runtime they were written for keeps its types global.
    internal static class NamespaceMarker { }
}

public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

/// <summary>The skeleton data of a renderer, read from its skeleton file; with none it starts blank, named after the asset.</summary>
public class SkeletonDataAsset : UnityEngine.Object
{
    public TextAsset skeletonJSON;
    SkeletonData m_skeletonData;
    AnimationStateData m_stateData;

    public SkeletonData GetSkeletonData(bool quiet)
    {
        return m_skeletonData ?? (m_skeletonData = skeletonJSON == null ? new SkeletonData { name = name } : Read(skeletonJSON.text));
    }

    /// <summary>
    /// What the callers read of Spine's JSON skeleton format: the slots with their setup attachment,
    /// the default skin's attachments (each a mesh) and the animations' slot attachment keys. There
    /// is no atlas file: each mesh's region is a blank placeholder, packed side by side on one page
    /// in the order the file lists them.
    /// </summary>
    SkeletonData Read(string json)
    {
        JObject root = JObject.Parse(json);
        SkeletonData data = new SkeletonData { name = name };
        foreach (JToken slot in root["slots"]) data.FindSlot((string)slot["name"]).attachmentName = (string)slot["attachment"];
        List<MeshAttachment> meshes = new List<MeshAttachment>();
        foreach (JProperty slot in root["skins"]["default"])
            foreach (JProperty attachment in ((JObject)slot.Value).Properties())
            {
                MeshAttachment mesh = new MeshAttachment(attachment.Name);
                data.defaultSkin.AddAttachment(data.FindSlot(slot.Name).index, attachment.Name, mesh);
                meshes.Add(mesh);
            }
        for (int i = 0; i < meshes.Count; i++)
            meshes[i].RendererObject = new AtlasRegion { u = (float)i / meshes.Count, u2 = (i + 1f) / meshes.Count, v2 = 1, width = 1, height = 1, originalWidth = 1, originalHeight = 1 };
        foreach (JProperty animation in ((JObject)root["animations"]).Properties())
        {
            ExposedList<Timeline> timelines = new ExposedList<Timeline>();
            float duration = 0;
            foreach (JProperty slot in ((JObject)animation.Value["slots"]).Properties())
            {
                JArray keys = (JArray)slot.Value["attachment"];
                AttachmentTimeline timeline = new AttachmentTimeline(keys.Count) { slotIndex = data.FindSlot(slot.Name).index };
                for (int i = 0; i < keys.Count; i++)
                {
                    timeline.frames[i] = (float)keys[i]["time"];
                    timeline.attachmentNames[i] = (string)keys[i]["name"];
                    duration = Math.Max(duration, timeline.frames[i]);
                }
                timelines.Add(timeline);
            }
            data.animations.Add(new Spine.Animation(animation.Name, timelines, duration));
        }
        return data;
    }

    internal AnimationStateData GetAnimationStateData()
    {
        return m_stateData ?? (m_stateData = new AnimationStateData(GetSkeletonData(false)));
    }
}

public class SkeletonRenderer : MonoBehaviour
{
    [SerializeField] SkeletonDataAsset m_skeletonDataAsset;
    bool m_valid;
    Skeleton m_skeleton;

    /// <summary>A blank asset of its own, named after the object, when none was given.</summary>
    public SkeletonDataAsset skeletonDataAsset
    {
        get
        {
            if (m_skeletonDataAsset == null) m_skeletonDataAsset = new SkeletonDataAsset { name = gameObject.name + "_SkeletonData" };
            return m_skeletonDataAsset;
        }
    }

    /// <summary>Built on first use (or in Awake), so it is there even before the object is active.</summary>
    public Skeleton skeleton { get { Initialize(false); return m_skeleton; } }
    public Skeleton Skeleton { get { return skeleton; } }

    protected virtual void Awake() { Initialize(false); }

    /// <summary>Rebuilds the skeleton in its setup pose.</summary>
    public virtual void Reset() { Initialize(true); }

    protected bool Valid { get { return m_valid; } }

    protected virtual void Initialize(bool overwrite)
    {
        if (m_valid && !overwrite) return;
        m_skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
        m_valid = true;
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    [SerializeField] string _animationName;
    public bool loop;
    Spine.AnimationState m_state;

    public Spine.AnimationState state { get { Initialize(false); return m_state; } }

    /// <summary>The animation playing on track 0. Setting a new name plays it there (looping as loop
    /// says); an empty name clears the track.</summary>
    public string AnimationName
    {
        get
        {
            TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.Animation.Name;
        }
        set
        {
            Spine.AnimationState s = state;
            if (_animationName == value) return;
            _animationName = value;
            if (string.IsNullOrEmpty(value)) s.ClearTrack(0);
            else s.SetAnimation(0, value, loop);
        }
    }

    /// <summary>A new state as well as a new skeleton; the serialized animation name starts on track 0.</summary>
    protected override void Initialize(bool overwrite)
    {
        if (Valid && !overwrite) return;
        base.Initialize(overwrite);
        m_state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
        if (!string.IsNullOrEmpty(_animationName)) m_state.SetAnimation(0, _animationName, loop);
    }

    void Update()
    {
        if (!Valid) return;
        Skeleton s = skeleton;
        s.Update(Time.deltaTime);
        m_state.Update(Time.deltaTime);
        m_state.Apply(s);
        s.UpdateWorldTransform();
    }
}

/// <summary>Names the bone a transform stands for.</summary>
public class SkeletonUtilityBone : MonoBehaviour
{
    public string boneName;
}

public static class SkeletonExtensions
{
    public static void SetColor(this Slot slot, Color color)
    {
        slot.r = color.r; slot.g = color.g; slot.b = color.b; slot.a = color.a;
    }
}
