/*
 * An empty CSingleton subclass, so Service's Add and Get accept it.
 */
using UnityEngine;

namespace ObriTro
{
#region Task DECLARATION

public class TaskManager : CSingleton
{
}
#endregion
}
