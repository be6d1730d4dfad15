/*
 * A floating tap label: Start sets its move tween to rise 100 units from where it spawned, Move
 * enables the fade and move tweens, and OnDoneFade destroys the object.
 */
using UnityEngine;

public class QuicktimeTapText : MonoBehaviour {
    [SerializeField]
    public TweenFade m_fade;
    [SerializeField]
    private TweenMove m_move;
    // Use this for initialization
    void Start ()
    {
        m_move.fromPosition = transform.position;
        // The target is 100 units straight above the start position.
        m_move.toPosition = transform.position + new Vector3(0, 100, 0);
	}
	
    public void Move()
    {
        m_fade.enabled = true;
        m_move.enabled = true;
    }

    public void OnDoneFade()
    {
        Destroy(gameObject);
    }
	// Update is called once per frame
	void Update ()
    {
	
	}
}
