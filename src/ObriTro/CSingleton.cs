using UnityEngine;

namespace ObriTro
{
    /// <summary>
    /// Has no members; all behaviour comes from MonoBehaviour.
    /// </summary>
    public class CSingleton : MonoBehaviour
    {
    	
    }
}
