/*
 * Steps a UI Image through m_Sprites from Update. m_AnimationTime grows by m_AnimationSpeed per
 * second; a step runs once it reaches 1, and it then resets to 0, so a speed of 10 gives roughly
 * ten steps per second. Without ping-pong, the last frame either starts the ToCooldown pause or
 * wraps straight to frame 0. With ping-pong, the direction reverses at each end. OnEnable cancels
 * any pause and shows frame 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ImageSpriteFramesAnimation : MonoBehaviour
{
    private Image m_ImageComponent;

    [SerializeField]
    private Sprite[] m_Sprites;

    private int m_CurrentFrame;

    [SerializeField]
    private bool m_PingPong; //To make continuous animation from 0 - END - 0

    private bool m_ToPingPong;

    private bool m_isCooldown;

    [SerializeField]
    private float m_AnimationSpeed;

    private float m_AnimationTime;

    [SerializeField]
    private float m_TimeBeforeRepeat;

    public ImageSpriteFramesAnimation ()
    {

    }

    void CheckImageComponent ()
    {
        if (m_ImageComponent == null)
        {
            m_ImageComponent = gameObject.GetComponent<Image>();
        }
    }

    void OnEnable ()
    {
        m_isCooldown = false;
        StopCoroutine("ToCooldown");
        CheckImageComponent();

        m_CurrentFrame = 0;
        m_ImageComponent.sprite = m_Sprites[0];
    }

    void Start ()
    {
        CheckImageComponent();
    }

    void ChangeFrame (int _WhichFrame)
    {
        m_ImageComponent.sprite = m_Sprites[_WhichFrame];
    }

    /// <summary>
    /// Keeps Update idle for m_TimeBeforeRepeat seconds while the last frame stays shown, then
    /// restarts at frame 0.
    /// </summary>
    IEnumerator ToCooldown ()
    {
        m_isCooldown = true;
        yield return new WaitForSeconds(m_TimeBeforeRepeat);
        m_isCooldown = false;
        m_CurrentFrame = 0;
        ChangeFrame(m_CurrentFrame);
    }

    void Update ()
    {
        if (!m_isCooldown)
        {
            if (m_AnimationTime < 1f)
            {
                m_AnimationTime += m_AnimationSpeed * Time.deltaTime;
                return;
            }

            // With three sprites the sequence is 0, 1, 2, 1, 0, 1, 2: at the top m_ToPingPong
            // turns on and the frame drops, and reaching 0 turns it off here.
            if (m_CurrentFrame < 1 && m_ToPingPong)
            {
                m_ToPingPong = false;
            }

            //Change frames

            if (m_CurrentFrame < m_Sprites.Length - 1)
            {
                //GET NEXT FRAME
                if (!m_ToPingPong)
                {
                    m_CurrentFrame++;
                }
                else
                {
                    m_CurrentFrame--;
                }
            }
            else if (!m_PingPong)
            {
                // A positive m_TimeBeforeRepeat pauses on the last frame; zero or less wraps
                // straight to frame 0.
                if (!m_isCooldown && m_TimeBeforeRepeat > 0)
                {
                    StopCoroutine("ToCooldown");
                    StartCoroutine("ToCooldown");
                }
                else
                {
                    m_CurrentFrame = 0;
                }
            }
            else
            {
                if (!m_ToPingPong)
                {
                    m_ToPingPong = true;
                    m_CurrentFrame--;
                }
                else
                {
                    m_ToPingPong = false;
                }
            }
            ChangeFrame(m_CurrentFrame);

            m_AnimationTime = 0;
        }        
    }
}
