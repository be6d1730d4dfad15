// Stand-in for the iTween tweening library (global iTween). A tween is an iTween component added to its
// target and driven by Update in game time: MoveTo really moves the transform to the position over the
// time given (after an optional delay, with its ease), ShakePosition shakes it by a shrinking amount
// and puts it back. When done it calls its oncomplete method by name on oncompletetarget (the target
// itself when not given) through SendMessage, with oncompleteparams, and removes itself. A new tween
// stops a running one of the same kind on the same target.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>easeOutExpo is the ease of a tween that names none.</summary>
    public enum EaseType { linear, easeOutExpo }

    enum Kind { Move, Shake }

    Kind m_kind;
    Vector3 m_from, m_to, m_amount;
    float m_time = 1f, m_delay, m_elapsed;
    EaseType m_ease = EaseType.easeOutExpo;
    bool m_local, m_running, m_done;
    string m_onComplete;
    GameObject m_onCompleteTarget;
    object m_onCompleteParams;

    /// <summary>Pairs of key and value, as iTween reads them.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs pairs of key and value");
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Keys: position (Vector3 or Transform), time, delay, easetype, islocal, oncomplete,
    /// oncompletetarget, oncompleteparams.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Hashtable a = Clean(args);
        iTween t = Launch(target, Kind.Move, a);
        object position = a["position"];
        bool local = a["islocal"] is bool l && l;
        t.m_local = local;
        t.m_to = position is Transform tr ? (local ? tr.localPosition : tr.position) : position is Vector3 v ? v : t.Position;
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Hashtable a = new Hashtable { { "time", time } };
        iTween t = Launch(target, Kind.Shake, a);
        t.m_amount = amount;
    }

    static Hashtable Clean(Hashtable args)
    {
        Hashtable a = new Hashtable();
        foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        return a;
    }

    static iTween Launch(GameObject target, Kind kind, Hashtable a)
    {
        if (target == null) throw new ArgumentNullException("target");
        foreach (iTween running in target.GetComponents<iTween>())
            if (running.m_kind == kind && !running.m_done) { running.m_done = true; Destroy(running); }
        iTween t = target.AddComponent<iTween>();
        t.m_kind = kind;
        if (a["time"] != null) t.m_time = Convert.ToSingle(a["time"]);
        if (a["delay"] != null) t.m_delay = Convert.ToSingle(a["delay"]);
        object ease = a["easetype"];
        if (ease is EaseType et) t.m_ease = et;
        else if (ease is string name) t.m_ease = (EaseType)Enum.Parse(typeof(EaseType), name, true);
        t.m_onComplete = a["oncomplete"] as string;
        t.m_onCompleteTarget = a["oncompletetarget"] as GameObject;
        t.m_onCompleteParams = a["oncompleteparams"];
        return t;
    }

    Vector3 Position
    {
        get { return m_local ? transform.localPosition : transform.position; }
        set { if (m_local) transform.localPosition = value; else transform.position = value; }
    }

    void Update()
    {
        if (m_done) return;
        m_elapsed += Time.deltaTime;
        if (m_elapsed < m_delay) return;
        if (!m_running)
        {
            m_running = true;
            m_from = Position;
        }
        float t = m_time <= 0 ? 1f : Mathf.Clamp01((m_elapsed - m_delay) / m_time);
        if (m_kind == Kind.Move)
            Position = Vector3.LerpUnclamped(m_from, m_to, Ease(t));
        else if (t < 1f)
        {
            // Swings to alternate sides each frame by what is left of the amount.
            float side = Time.frameCount % 2 == 0 ? 1f : -1f, left = 1f - t;
            Position = m_from + new Vector3(m_amount.x * side * left, -m_amount.y * side * left, m_amount.z * side * left);
        }
        else Position = m_from;
        if (t >= 1f) Complete();
    }

    float Ease(float t)
    {
        switch (m_ease)
        {
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            default: return t;
        }
    }

    void Complete()
    {
        m_done = true;
        Destroy(this);
        if (string.IsNullOrEmpty(m_onComplete)) return;
        GameObject receiver = m_onCompleteTarget != null ? m_onCompleteTarget : gameObject;
        receiver.SendMessage(m_onComplete, m_onCompleteParams, SendMessageOptions.DontRequireReceiver);
    }
}
