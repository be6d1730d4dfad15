using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UnityExtensions
{
	public static class CoroutineExtensions 
	{
		/// <summary>
  		/// <para>Startes a new Special Task to run a coroutine.</para>
		/// <para>The difference between a regular coroutine and a <see cref="Task"/> is that you can control whether it's running or paused, and you are guaranteed that it will stop if the containing GameObject is destroyed.</para>
		/// <para>Returns a non-generic version of this Task which allows setting a state object.</para>
  		/// </summary>
  		public static ObriTro.Task StartTask(this MonoBehaviour monoClass, IEnumerator coroutine)
		{
    		// The task is owned by monoClass.
    		return ObriTro.Task.Create(monoClass, coroutine, true);
		}
		/// <summary>
  		/// <para>Startes a new Special Task to run a coroutine that is tied to no MonoBehaviour.</para>
		/// <para>The difference between a regular coroutine and a <see cref="Task"/> is that you can control whether it's running or paused, and you are guaranteed that it will stop if the containing GameObject is destroyed.</para>
		/// <para>Returns a non-generic version of this Task which allows setting a state object.</para>
  		/// </summary>
  		public static ObriTro.Task StartGlobalTask(this MonoBehaviour monoClass, IEnumerator coroutine)
		{
    		// monoClass only enables extension-call syntax; it is not passed on.
    		return ObriTro.Task.Create(null, coroutine, true);
		}
	}
}
