/*
 * Scrolls a fixed pool of cloud sprites toward x = m_toPos and recycles each one. Start clones
 * m_cloudObject m_numofClouds times as children of this object, spacing them m_gapBetweenClouds
 * apart from m_toPos onward with random heights and sprites. It then sets m_isLoaded so Update can
 * begin. Each frame every cloud moves toward m_toPos at m_cloudSpeed units per second. On arrival
 * it jumps to m_createPos with a new random height and sprite.
 */
using UnityEngine;

public class CloudsHandler : MonoBehaviour {
    [SerializeField]
    GameObject m_cloudObject;
    public Sprite[] m_cloudSprites;

    GameObject[] m_clouds;
    bool m_isLoaded = false;

    float m_posx = 0.0f;
    public float m_minYpos = 0.0f;
    public float m_maxYpos = 0.0f;
    public float m_toPos = 0.0f;
    public float m_gapBetweenClouds = 0.0f;
    public float m_createPos = 0.0f;
    public float m_cloudSpeed = 0.0f;
    public int m_numofClouds = 0;
    // Use this for initialization
    void Start () {
        m_clouds = new GameObject[m_numofClouds];
        // Example: with m_toPos 0, a gap of 5 and three clouds, x is 0, 5 and 10, so the first
        // cloud is recycled on the first frame.
        m_posx = m_toPos;
        for (int i=0; i<m_numofClouds; i++) {
            GameObject cloud = GameObject.Instantiate(m_cloudObject);
            cloud.transform.SetParent(this.transform);
            cloud.transform.localPosition = new Vector3(m_posx,Random.Range(m_minYpos,m_maxYpos),-0.2f);

            int spriteIndex = Random.Range(0,m_cloudSprites.Length);
            cloud.GetComponent<SpriteRenderer>().sprite = m_cloudSprites[spriteIndex];
            cloud.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
            m_posx += m_gapBetweenClouds;
            cloud.SetActive(true);
            m_clouds[i] = cloud;
        }
        m_isLoaded = true;
    }
	
	// Update is called once per frame
	void Update () {
        // Keeps Update from reading m_clouds before Start has filled it.
        if(m_isLoaded){
            foreach (GameObject cloud in m_clouds)
            {
                cloud.transform.localPosition = Vector3.MoveTowards(cloud.transform.localPosition, new Vector3(m_toPos, cloud.transform.localPosition.y, -0.2f), Time.deltaTime * m_cloudSpeed);
                // Exact float equality works here because MoveTowards returns the target itself
                // once it is within one step.
                if(cloud.transform.localPosition.x ==m_toPos)
                {
                    cloud.transform.localPosition = new Vector3(m_createPos, Random.Range(m_minYpos, m_maxYpos), -0.2f);

                    int spriteIndex = Random.Range(0, m_cloudSprites.Length);
                    cloud.GetComponent<SpriteRenderer>().sprite = m_cloudSprites[spriteIndex];
                }
            }
        }

	}
}
