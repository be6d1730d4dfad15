/*
 * Drives one on-screen character. Pose, emotion, arm and eye changes pass through to a
 * VNCharacterSpineController, voice lines play through a Salsa2D component for lip sync, and
 * movement, scaling and fading run through tween components. Init must come first, since it sets
 * up those components and m_movableObject, which the move, scale and direction methods use. Here
 * the render texture path is switched off, so the character's own object is the one that moves and
 * scales. Facing is kept as the sign of the x scale, and Scale multiplies by it so a resize keeps
 * the character facing the same way.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using System;
using CrazyMinnow.SALSA;

using ObriTro;
public class VNCharacterControl : MonoBehaviour {
    [SerializeField]
    private GameObject m_RenderTextureObject;

    [SerializeField]
    private VNCharacterSpineController m_SpineController;
    Salsa2D m_salsaController;
    TweenMove m_MoveScript;
    TweenScale m_ScaleScript;

    [SerializeField]
    private TweenFade m_FadeScript;

    GameObject m_movableObject;

    string m_charName;
    public int m_currentDirection = 1; // 1 = forward / -1 = reverse

    public void ChangeEmotion(string emotion)
    {
        m_SpineController.ChangeEmotion(emotion);
    }

    public void PlayAnimation(string animationName, bool isLooping = false)
    {
        m_SpineController.PlayOverrideAnimation(animationName);
    }

    public void ChangeArm(string armPose, bool isForced)
    {
        m_SpineController.ChangeArm(armPose, isForced, false);
    }

    public void ChangePose(string bodyPose, bool isForced)
    {
        m_SpineController.ChangePose(bodyPose, isForced);
    }

    public void ChangeEye(int eyetype)
    {
        m_SpineController.OverrideEyeType(eyetype);
    }

    public void ChangeDirection(int direction)
    {
        if(m_currentDirection == direction)
        {
            return;
        }

        m_currentDirection = direction;
        var originalScaleY = m_movableObject.transform.localScale.y;
        // The x scale takes the y scale with the new sign, assuming uniform scale: (0.8, 0.8)
        // turned to -1 becomes (-0.8, 0.8).
        m_movableObject.transform.localScale = new Vector3(m_currentDirection * originalScaleY, originalScaleY);
    }

    public void CharacterEvent(Spine.Event e)
    {
        // Only the event's name is read, so an event without a string payload plays too.
        if (e == null)
            return;

        string[] args = e.Data.Name.Split('_');
        if (args.Length < 2)
            return;

        // An event named "sfx_step" plays "EventSFX/step".
        if (args[0] == "sfx")
            Service.Get<SoundService>().PlayOneShot("EventSFX/" + args[1]);
    }
    // Use this for initialization
    void Start () {
	
	}

    public void Init(string name, string armPose, string bodyPose, string emotionPose, int overrideEye, int count)
    {
        m_salsaController = GetComponent<Salsa2D>();
        m_SpineController.Init(armPose, bodyPose, emotionPose, overrideEye, this, m_salsaController);
       
        m_charName = name;
        HandleNonRenderTexture();
        m_MoveScript = m_movableObject.GetComponent<TweenMove>();
        m_ScaleScript = m_movableObject.GetComponent<TweenScale>();
        // Each character gets its own depth from its count: count 3 puts it at z 1.5.
        m_movableObject.transform.position = new Vector3(0, 0, count * 0.5f);

        Fade(true);
    }
    

    void HandleNonRenderTexture()
    {
        GetComponentInChildren<Camera>().gameObject.SetActive(false); // No need to have camera if it's non-renderer texutre based
        m_RenderTextureObject.SetActive(false);

        // The added tweens start disabled so nothing animates until a call configures them.
        m_FadeScript = m_SpineController.gameObject.AddComponent<TweenFade>();
        m_FadeScript.enabled = false;

        gameObject.AddComponent<TweenMove>().enabled = false;
        gameObject.AddComponent<TweenScale>().enabled = false;

        m_SpineController.gameObject.layer = 0; // Reset layer to Default

        m_movableObject = this.gameObject;
    }

    

    public void Move(float speed, float posX, float posY, bool isForced = false)
    {
        if (isForced)
        {
            // A forced move keeps the current z, which holds the depth set in Init.
            m_MoveScript.transform.position = new Vector3(posX, posY, m_MoveScript.transform.position.z);
        }
        else
        {
            m_MoveScript.fromPosition = m_MoveScript.transform.position;
            m_MoveScript.toPosition = new Vector3(posX, m_MoveScript.transform.position.y, m_MoveScript.transform.position.z);
            m_MoveScript.DoMove(speed);
        }
    }

    public void Fade(bool isFadeIn)
    {
        // The alpha range is always 0 to 1; isInverse picks the direction, and ForceExecuteFade
        // starts the fade immediately.
        m_FadeScript.fromAlpha = 0f;
        m_FadeScript.toAlpha = 1f;

        if (isFadeIn)
            m_FadeScript.isInverse = false;
        else
            m_FadeScript.isInverse = true;

        m_FadeScript.enabled = true;
        m_FadeScript.ForceExecuteFade();
    }

    public void Scale(float size, float speed, bool isForced = false)
    {
        if (isForced)
        {
            // Direction is applied to x: size 1.2 while facing -1 gives (-1.2, 1.2).
            m_ScaleScript.transform.localScale = new Vector3(size * m_currentDirection, size);
        }
        else
        {
            m_ScaleScript.toScale = new Vector2(size * m_currentDirection, size);
            m_ScaleScript.fromScale = transform.localScale;
            m_ScaleScript.scaleSpeed = speed;
            m_ScaleScript.enabled = true;
        }
    }

    public void DestroyObject(bool isForced)
    {
        if (!isForced)
        {
            Fade(false);
            // Destruction is delayed by the fade time so the fade-out finishes before the objects
            // are removed.
            GameObject.Destroy(m_RenderTextureObject.gameObject, m_FadeScript.fadeTime);
            GameObject.Destroy(this.gameObject, m_FadeScript.fadeTime);
        }
        else
        {
            GameObject.Destroy(m_RenderTextureObject.gameObject);
            GameObject.Destroy(this.gameObject);
        }
    }

    public void StopTalking()
    {
        m_salsaController.Stop();
    }

    public void CharacterTalk(string voiceName, int overrideMouthType)
    {
        AudioClip clip = Service.Get<AssetService>().GetVoiceFileAsset(voiceName, m_charName);

        // A missing clip is logged and the method returns before the mouth type or SALSA state
        // changes.
        if (clip == null)
        {
            D.Error("Trying to play character voice file that does not exist. File:" + m_charName + "/" + voiceName, true);
            return;
        }

        m_SpineController.OverrideMouthType(overrideMouthType);
        m_salsaController.SetAudioClip(clip);

        m_salsaController.Play();
    }

    void Update()
    {
    }
}
