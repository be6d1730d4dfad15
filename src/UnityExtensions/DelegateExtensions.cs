/*
 * Raises Action-style events by walking the invocation list and calling each subscriber's method
 * through reflection, in list order. A null event calls D.Warn and returns instead of throwing.
 */
using UnityEngine;
using System;

namespace UnityExtensions
{
	public static class DelegateExtensions {
		
		public static void InvokeEvent(this Action eventAction)
		{
			if (eventAction == null)
			{
				D.Warn("Attempt to invoke an event with no subscribers");
				return;
			}
			
			foreach (Delegate del in eventAction.GetInvocationList())
			{
				// Because the call goes through MethodInfo.Invoke, an exception in a subscriber
				// arrives wrapped in a TargetInvocationException, and the remaining subscribers
				// are not called.
				del.Method.Invoke(del.Target, null);	
			}
		}
		
		public static void InvokeEvent<T>(this Action<T> eventAction, T param)
		{
			if (eventAction == null)
			{
				D.Warn("Attempt to invoke an event with no subscribers");
				return;
			}
			
			foreach (Delegate del in eventAction.GetInvocationList())
			{
				del.Method.Invoke(del.Target, new object[]{param});	
			}
		}
		
		public static void InvokeEvent<T1, T2>(this Action<T1, T2> eventAction, T1 param1, T2 param2)
		{
			if (eventAction == null)
			{
				D.Warn("Attempt to invoke an event with no subscribers");
				return;
			}
			
			foreach (Delegate del in eventAction.GetInvocationList())
			{
				del.Method.Invoke(del.Target, new object[]{param1, param2});	
			}
		}
		
		public static void InvokeEvent<T1, T2, T3>(this Action<T1, T2, T3> eventAction, T1 param1, T2 param2, T3 param3)
		{
			if (eventAction == null)
			{
				D.Warn("Attempt to invoke an event with no subscribers");
				return;
			}
			
			foreach (Delegate del in eventAction.GetInvocationList())
			{
				del.Method.Invoke(del.Target, new object[]{param1, param2, param3});	
			}
		}
		
		public static void InvokeEvent(this BELRENEXAction eventAction, params object[] param)
		{
			if (eventAction == null)
			{
				D.Warn("Attempt to invoke an event with no subscribers");
				return;
			}
			
			foreach (Delegate del in eventAction.GetInvocationList())
			{
				// The params array itself is the single argument, so InvokeEvent(a, b) hands each
				// subscriber one object[] holding a and b, not two separate arguments.
				del.Method.Invoke(del.Target, new object[]{param});	
			}
		}
	}
}
