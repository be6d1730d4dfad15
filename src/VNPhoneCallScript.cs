/*
 * Drives a phone-call popup. Init sets the caller name, the phone and caller sprites and the call
 * type, opens the panel if it is hidden, cancels any running vibrate or close coroutine and picks
 * a status sprite. Incoming calls start a looping vibrate coroutine; Talking calls show a timer
 * that Update advances from zero each frame. Close either hides the object at once or slides it
 * out with a coroutine, and Open either snaps it into place or slides it in with the move tween.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using ObriTro;

public class VNPhoneCallScript : MonoBehaviour 
{
    /// <summary>
    /// Values are cast directly from Init's int: 0 is Talking, 1 is Incoming and 2 is Calling.
    /// </summary>
    private enum CallType
    {
        Talking,
        Incoming,
        Calling
    }

    [SerializeField] private Text m_CallerNameText;
    [SerializeField] private Image m_PhoneLook;
    [SerializeField] private Image m_PhoneStatusLook;
    [SerializeField] private Image m_CallerImage;
    [SerializeField] private GameObject m_CrackImage;
    [SerializeField] private Text m_phoneTimeText;

    private CallType m_callType;


    private float phoneTime;

    private IEnumerator vibrateCoroutine;
    private IEnumerator closeCoroutine;

    [SerializeField]private CameraShake m_shakeScript;
    [SerializeField]private TweenMove m_moveScript;


    public void Init(string callerName, string phoneName, string callerImage, int callType,bool isForced)
    {
        m_CallerNameText.text = callerName;
        m_callType = (CallType)callType;

        m_shakeScript.Stop();

        // Only the part before the first '/' is used, both for the crack check and for the sprite
        // path; for example "AshtonPhone/x" shows the crack overlay.
        string [] splitPhoneName = phoneName.Split('/');
        if(string.Compare(splitPhoneName[0],"AshtonPhone") == 0)
        {
            m_CrackImage.SetActive(true);
        }
        else
        {
            m_CrackImage.SetActive(false);
        }

        Sprite phoneSprite = Service.Get<AssetService>().GetSharedAsset("Phone/PhoneImages/" + splitPhoneName[0]);
        if(phoneSprite == null)
        {
            // An early return here happens after m_callType is set but before the panel opens or
            // any coroutine is reset.
            D.Error("Error loading phone sprite, sprite not found. SpriteName:"+splitPhoneName[0],true);
            return;
        }
        m_PhoneLook.sprite = phoneSprite;

        Sprite callerSprite = Service.Get<AssetService>().GetSharedAsset("Phone/CallerImages/" + callerImage);
        if(callerSprite == null)
        {
            D.Error("Error loading phone caller sprite, sprite not found. SpriteName:"+callerImage,true);
            return;
        }
        m_CallerImage.sprite = callerSprite;

        // Open runs only when the object was inactive, so a call that is updated while already
        // showing keeps its position.
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            Open(isForced);
        }

        if(vibrateCoroutine != null)
        {
            StopCoroutine(vibrateCoroutine);
            vibrateCoroutine = null;
        }

        // A pending close means the panel is sliding out; stopping it and calling Open again
        // brings the panel back instead of letting it deactivate.
        if(closeCoroutine != null)
        {
            StopCoroutine(closeCoroutine);
            closeCoroutine = null;
            Open(isForced);
        }

        Sprite statusSprite = null;
        // The timer text is hidden for every type and shown again only for Talking.
        m_phoneTimeText.gameObject.SetActive(false);
        switch (m_callType)
        {
            case CallType.Talking:
                statusSprite = Service.Get<AssetService>().GetSharedAsset("Phone/StatusImages/talkingImage");
                m_phoneTimeText.gameObject.SetActive(true);
            break;

            case CallType.Incoming:
                vibrateCoroutine = vibrateTask();
                StartCoroutine(vibrateCoroutine);
                statusSprite = Service.Get<AssetService>().GetSharedAsset("Phone/StatusImages/incomingImage");
            break;

            case CallType.Calling:
                statusSprite = Service.Get<AssetService>().GetSharedAsset("Phone/StatusImages/callingImage");
            break;
        }

        m_PhoneStatusLook.sprite = statusSprite;
        

        // The call timer restarts from zero on every Init, including an update of a call that is
        // already showing.
        phoneTime = 0;
    }

    /// <summary>
    /// Does nothing while the object is inactive; a non-forced close keeps its coroutine so that
    /// Init can cancel it.
    /// </summary>
    public void Close(bool isForced)
    {
        if(gameObject.activeSelf)
        {
            if(isForced)
                gameObject.SetActive(false);
            else
            {
                closeCoroutine = closeTask();
                StartCoroutine(closeCoroutine);
            }
        }
    }

    private void Open(bool isForced)
    {
        if(isForced)
            transform.localPosition = new Vector2(transform.localPosition.x,0);
        else
        {
            m_moveScript.isInverse = false;
            m_moveScript.DoMove(4);
        }
    }

    /// <summary>
    /// Stops the vibration and shake, slides the panel out with the inverse move, and deactivates
    /// it after 0.25 seconds.
    /// </summary>
    private IEnumerator closeTask()
    {
        if(vibrateCoroutine != null)
            StopCoroutine(vibrateCoroutine);
            
        m_shakeScript.Stop();

        m_moveScript.isInverse = true;
        m_moveScript.DoMove(4);

        yield return new WaitForSeconds(0.25f);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Loops until stopped; each two-second cycle waits 1 second, buzzes and shakes, then waits 1
    /// second more.
    /// </summary>
    private IEnumerator vibrateTask()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            Service.Get<SoundService>().PlayOneShot ("PhonevibrateSFX");
            m_shakeScript.DoShake(1,2);
            yield return new WaitForSeconds(1);
        }
    }

    void Update()
    {
        if(m_callType == CallType.Talking)
        {
            phoneTime += Time.deltaTime;
            m_phoneTimeText.text = formatPhoneTime(phoneTime);
        }
    }

    /// <summary>
    /// For example, 75.4 seconds gives mins 1 and secs 75 % 60 = 15, which formats as "01:15";
    /// minutes are not capped, so 3600 seconds gives "60:00".
    /// </summary>
    private string formatPhoneTime(float time)
    {
        StringBuilder sb = new StringBuilder();

        int mins = Mathf.FloorToInt(time / 60F);
        int secs = Mathf.FloorToInt(time) % 60;

        if(mins < 10)
            sb.Append("0");

        sb.Append(mins.ToString());
        sb.Append(":");

        if(secs < 10)
            sb.Append("0");

        sb.Append(secs.ToString());

        return sb.ToString();
    }
}
