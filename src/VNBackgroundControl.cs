/*
 * Positions, scales and tracks state for a background object, and plays sound cues from its Spine
 * animation events. Move and Scale find or lazily add a TweenMove or TweenScale component on first
 * use, hand it the target and a finish callback, and record the target in m_RealPos or m_RealScale
 * at once, before any tween ends. Init sets the starting scale and resets the recorded position to
 * the origin. The numbered action methods and changeState are virtual hooks that do nothing beyond
 * storing the state here.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using System;

using ObriTro;
public class VNBackgroundControl : MonoBehaviour {

    public int m_state;

    public virtual void changeState(int state)
    {
        m_state = state;
    }
    public string m_bgName;
    
    TweenMove m_MoveScript;
    TweenScale m_ScaleScript;
    float m_RealScale;
    Vector2 m_RealPos;


    /// <summary>
    /// Empty by default; a subclass overrides whichever numbered actions it needs.
    /// </summary>
    public virtual void action_1()
    {
    }
    public virtual void action_2()
    {
    }
    public virtual void action_3()
    {
    }
    public virtual void action_4()
    {
    }
    public virtual void action_5()
    {
    }
    public virtual void action_6()
    {
    }
    public virtual void action_7()
    {
    }
    public virtual void action_8()
    {
    }
    public virtual void action_9()
    {
    }

    public void Init(string Name, float size)
    {
        m_bgName = Name;
        transform.localScale = Vector2.one * size;
        m_RealPos = new Vector2(0, 0);
        m_RealScale = size;
    }

    public void Move(Vector2 pos, float speed, BELRENEXAction endAction, bool isForced)
    {
        if (m_MoveScript == null)
        {
            m_MoveScript = gameObject.GetComponent<TweenMove>();
            if (m_MoveScript == null)
            {
                m_MoveScript = gameObject.AddComponent<TweenMove>();
            }
        }

        if (isForced)
        {
            // A forced move skips the tween and runs endAction right away, so the callback must
            // not be null here.
            m_MoveScript.gameObject.transform.position = pos;
            endAction();
        }
        else
        {
            m_MoveScript.objSpeed = speed;
            m_MoveScript.fromPosition = transform.position;
            m_MoveScript.toPosition = pos;
            m_MoveScript.enabled = true;
            m_MoveScript.finishAction = endAction;
        }
        m_RealPos = pos;
    }

    public void Scale(float size, float speed, BELRENEXAction endAction)
    {
        if (m_ScaleScript == null)
        {
            m_ScaleScript = gameObject.GetComponent<TweenScale>();
            if (m_ScaleScript == null)
            {
                m_ScaleScript = gameObject.AddComponent<TweenScale>();
            }
        }
        m_ScaleScript.toScale = new Vector2(size, size);
        m_ScaleScript.fromScale = transform.localScale;
        m_ScaleScript.scaleSpeed = speed;
        m_ScaleScript.enabled = true;
        m_ScaleScript.finishAction = endAction;

        m_RealScale = size;
    }

    public virtual void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // The event name is split on underscores: "sfx_door" gives {"sfx", "door"} and plays
        // "door"; for "sfx_door_open" only "door" is used.
        string[] args = e.Data.Name.Split('_');
        if (args == null || args.Length < 2)
            return;

        // Sound cues play only when there is no manager or it is not skipping.
        if (VNManager.Instance == null || VNManager.Instance.GetInputMode != VNManager.VNManagerInputMode.SKIP_MODE)
        {
            if (args[0].CompareTo("sfx") == 0)
                Service.Get<SoundService>().PlayOneShot(args[1]);
        }
    }
}
