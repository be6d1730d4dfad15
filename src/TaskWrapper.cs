/// <summary>
/// Task wrapper.
/// 
/// For queueing delayed/framed function calls
/// 
/// For example, to do serial calls in coroutines without  itching so much
/// 
/// IEnumerator c()
/// {
///		f();
///		yield return new WaitForSeconds(x);
///		g();
///		yield return null;
///		h();
///	}
///
/// Becomes:
/// 
/// TaskWrapper c()
/// {
///		TaskWrapper taskWrap = new TaskWrapper(monoinstance);
///		taskWrap.addCoroutine(x, f);
///		taskWrap.addCoroutine(1, g);
///		taskWrap.addCoroutine(0, h);
///		taskWrap.Start();
///		return taskWrap;
///	}
/// 
/// 
/// taskWrap.addCoroutine(x, fn, params) for each call.
/// 
/// Where x is what to wait after the call: frames if it's an int, seconds if it's a float
/// fn is the delegate/function to call
/// params are the parameters all type params object[], to pass into the fn.
/// </summary>

using UnityEngine;
using ObriTro;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// One queued call and the wait after it, counted in frames or in seconds.
/// </summary>
public class TaskCoroutineWrapper{

	public BELRENEXAction m_action;
	public object[] m_inputs;

	public bool m_usingFrames;
	public int m_waitFrames;
	public float m_waitTime;

	public TaskCoroutineWrapper(int waitFrame, BELRENEXAction action, params object[] param){
		m_action = action;
		m_inputs = param;
		m_usingFrames = true;
		m_waitFrames = waitFrame;
	}

	public TaskCoroutineWrapper(float waitTime, BELRENEXAction action, params object[] param){
		m_action = action;
		m_inputs = param;
		m_usingFrames = false;
		m_waitTime = waitTime;
	}
}

public class TaskWrapper : Task {
	private List<TaskCoroutineWrapper> m_coroutineList;

	public TaskWrapper(MonoBehaviour mono) : base(mono){
		m_coroutineList = new List<TaskCoroutineWrapper> ();
	}

	/// <summary>
	/// The overload follows the literal type: addCoroutine(1, f) waits one frame, addCoroutine(1f,
	/// f) waits one second.
	/// </summary>
	public void addCoroutine(int waitFrames, BELRENEXAction action, params object[] param){
		m_coroutineList.Add (new TaskCoroutineWrapper (waitFrames, action, param));
	}

	public void addCoroutine(float waitTime, BELRENEXAction action, params object[] param){
		m_coroutineList.Add (new TaskCoroutineWrapper (waitTime, action, param));
	}

	/// <summary>
	/// The coroutine is built from the list at Start, so calls must be added before it.
	/// </summary>
	public override void Start(){
		m_coroutine = initCoroutines ();
		base.Start ();
	}

	private IEnumerator initCoroutines(){
		foreach (TaskCoroutineWrapper wrapper in m_coroutineList) {
			// Each call runs before its wait, so a wait of 0 runs the next call in the same frame.
			wrapper.m_action(wrapper.m_inputs);

			if (wrapper.m_usingFrames) {
				int frameCnt = wrapper.m_waitFrames;
				while (frameCnt > 0) {
					--frameCnt;
					yield return null;
				}
			} else {
				// Counts down scaled frame time. The last frame's overshoot isn't carried into the
				// next wait.
				float time = wrapper.m_waitTime;
				while(time > 0){
					time -= Time.deltaTime;
					yield return null;
				}
			}
		}
		// One extra frame passes after the last call before the task ends.
		yield return null;
	}
}
