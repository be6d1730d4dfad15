/*
 * Restarts this object's scale and alpha curve tweens with a random duration between fromTime and
 * toTime each time they report done. Start calls the scale handler once to begin. The alpha tween
 * is restarted only through OnAlphaTweenDone.
 */
using UnityEngine;

public class VNBGVolumetricScript : MonoBehaviour {
    [SerializeField]
    bool m_isMaster;

    [SerializeField]
    [Tooltip("Set duration for randomness")]
    float fromTime = 10;

    [SerializeField]
    [Tooltip("Set duration for randomness")]
    float toTime = 20;

    CurveTweenScale m_Scale;
    CurveTweenAlpha m_Alpha;

    // Use this for initialization
    void Start () {
        m_Scale = GetComponent<CurveTweenScale>();
        m_Alpha = GetComponent<CurveTweenAlpha>();
        OnCurveTweenDone();
    }
    public void OnCurveTweenDone()
    {
        if (m_Scale == null)
        {
            return;
        }

        m_Scale.enabled = true;
        // Random.Range with floats includes both ends, so with the defaults the duration lies
        // between 10 and 20.
        m_Scale.duration = Random.Range(fromTime, toTime);
    }

    public void OnAlphaTweenDone()
    {
        if (m_Alpha == null)
        {
            return;
        }

        m_Alpha.enabled = true;
        m_Alpha.duration = Random.Range(fromTime, toTime);
    }

    void Update()
    {
    }
}
