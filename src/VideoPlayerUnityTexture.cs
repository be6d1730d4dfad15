/*
 * Init stores the path and callback and then ends at once: OnEnd calls the callback and destroys
 * this object. Update ends it the same way on any key press, first stopping the task coroutine if
 * one is set.
 */
using UnityEngine;
using System.Collections;

public class VideoPlayerUnityTexture : MonoBehaviour
{
    [SerializeField]
    private string fileName;

    [SerializeField]
    GameObject VideoObject;

    private BELRENEXAction m_callback = null;

    IEnumerator task;

    public void Init(string path, BELRENEXAction callback)
    {
        fileName = path;

        m_callback = callback;

        OnEnd();
    }

    void Update()
    {
        if (Input.anyKeyDown == true)
        {
            if (task != null) StopCoroutine(task);
            OnEnd();
        }
    }

    void OnEnd()
    {
        m_callback();

        Destroy(this.gameObject);
    }
}
