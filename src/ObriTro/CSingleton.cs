using UnityEngine;

namespace ObriTro
{
    /// <summary>
    /// Has no members; all behaviour comes from MonoBehaviour.
    /// </summary>
    public class CSingleton : MonoBehaviour
    {
    	
    }

    /// <summary>
    /// Typed form for services that name themselves; it is still a CSingleton, so Service.Get takes
    /// it.
    /// </summary>
    public class CSingleton<T> : CSingleton where T : CSingleton
    {
    }
}
