/*
 * Runs a list of Decompresser jobs one after another, each on its own thread, and reports progress
 * to an optional delegate. A coroutine takes the head job, makes itself the job's delegate, starts
 * its thread and checks it every frame until it ends, then removes it. Each job reports through
 * DecompressSuccess or DecompressFailed, which file it as completed or failed; those counts feed
 * the progress and completion calls. resumeFailedRequest or retryFailedRequest can turn the failed
 * list into the new queue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

using System.IO;

using UnityEngine.Events;

namespace ObriTro
{
    public sealed class MultiDecompresser : IDecompresser
    {
        /// <summary>
        /// Consumed from the front. After a resume or retry it is the same list object that was the
        /// failed list.
        /// </summary>
        [SerializeField]
        private List<Decompresser> m_taskQueue;
        private IMultiDecompresser m_delegate;
        private Task m_task;
	private List<Decompresser> m_failedTask;
	private List<Decompresser> m_completeTask;
	/// <summary>
	/// Set at construction and on retry. A resume keeps it, so progress totals then still cover the
	/// original batch.
	/// </summary>
	private int m_totalTasks;
	Decompresser m_currentTask;
        [SerializeField]
        private bool m_idle = true;

        private MultiDecompresser() { }

        public MultiDecompresser(List<Decompresser> p_tasks, IMultiDecompresser d = null)
        {
            m_taskQueue = p_tasks;
            m_delegate = d;
		m_totalTasks = m_taskQueue.Count;
            m_task = null;
        }

	public int TotalTask {
		get { return m_totalTasks; }
	}

        private void Awake()
        {
        }

        public void SetDelegate(IMultiDecompresser d)
        {
            m_delegate = d;
        }

		/// <summary>
		/// This method is used to start/resume download tasks in the decompressor queue.
		/// </summary>
		/// <returns>The download task</returns>
		/// <param name="decompress">If set to <c>true</c> decompress.</param>
        public Task StartDownloading(bool decompress = false)
        {
            // Returns the existing task instead of starting a second one. A finished run sets idle
            // but leaves m_task set, so this keeps returning the finished task until Invalidate,
            // resume or retry clears it.
            if (m_idle && m_task == null)
            {
                m_idle = false;
                m_task = Task.Create(ProcessHttpTaskQueue (decompress));

            }
            return m_task;
        }

        /// <summary>
        /// Kills the coroutine and resets state so StartDownloading can start again. It does not
        /// itself stop a job thread that is running, and the head job stays queued.
        /// </summary>
        public void Invalidate()
        {
            if (m_task != null)
                m_task.Kill();
            m_task = null;
            m_idle = true;
        }


	/// <summary>
	///Resume failed file download if any.
	/// </summary>
	/// <returns>The failed request.</returns>
	/// <param name="decompress">If set to <c>true</c> decompress.</param>
	public Task resumeFailedRequest(bool decompress = false)
	{
		// Returns null and changes nothing when there are no failures.
		if (m_failedTask != null && m_failedTask.Count > 0) 
		{
           			if (m_task != null)
                			m_task.Kill();
            
			m_task = null;
			m_idle = true;
	            		// Failed jobs become the queue while the completed list and total stay.
	            		// With 8 done and 2 failed of 10, later progress reports completions out
	            		// of 10, starting from 8.
	            		m_taskQueue = m_failedTask;
			m_failedTask = null;
			return StartDownloading(decompress);
		}

		return null;
	}

	/// <summary>
	/// This method will retry the download of failed file from previous session.
	/// </summary>
	/// <returns>The failed request.</returns>
	/// <param name="decompress">If set to <c>true</c> decompress.</param>
	public Task retryFailedRequest(bool decompress = false)
	{
		if (m_failedTask != null && m_failedTask.Count > 0) 
		{
			// Unlike a resume, this clears the completed jobs and sets the total to the failed
			// count, so 2 failed jobs restart progress at 0 of 2.
			if(m_completeTask != null)
				m_completeTask.Clear();
			
			if (m_task != null)
				m_task.Kill();
            
			m_task = null;
			m_idle = true;
			m_taskQueue = m_failedTask;
            
			m_failedTask = null;
			m_totalTasks = m_taskQueue.Count;
			return StartDownloading(decompress);
		}
        
		return null;
	}

	public int GetFailedCount()
	{
		if (m_failedTask != null) 
		{
			return m_failedTask.Count;
		}

		return 0;
	}


	private IEnumerator ProcessHttpTaskQueue(bool decompress = false)
        {		
		while (m_taskQueue != null && m_taskQueue.Count > 0 && !m_idle)
           {
				
				// The job stays at index 0 while its thread runs, and m_currentTask holds it so
				// GetCurrentItemProgress can read it.
				Decompresser decompresser = m_taskQueue[0];
				m_currentTask = decompresser;
				decompresser.SetDelegate(this);
				decompresser.Invalidate();
				Thread thread = decompresser.StartDecompress();

				while(true)
				{
					// Checks the thread once per frame at end of frame instead of joining it, so
					// the main thread keeps running.
					if (thread.IsAlive) 
					{
						yield return new WaitForEndOfFrame();
					}
					else
					{
						break;
					}
				}
				
                m_taskQueue.RemoveAt(0);
				m_currentTask = null;
				// The counts come from callbacks the job made while running, and a list that was
				// never created counts as 0.
				if(m_delegate != null)
				{
					int completeCount = m_completeTask == null?0:m_completeTask.Count;
					int failedCount = m_failedTask == null?0:m_failedTask.Count;
					m_delegate.DecompressProgress(completeCount, failedCount, m_totalTasks);
				}
            }
            // Reached once the queue is empty or idle is set. AllDecompressComplete receives only
            // the number of failed jobs.
            m_idle = true;
		if (m_delegate != null) 
		{
			int failCount = m_failedTask == null?0:m_failedTask.Count;
			m_delegate.AllDecompressComplete(failCount);
		}
        }


	private void AddIntoFailedList(Decompresser decompresser)
	{
		if (m_failedTask == null) 
		{
			m_failedTask = new List<Decompresser>();
		}

		m_failedTask.Add(decompresser);
	}

	private void AddIntoCompletedList(Decompresser decompresser)
	{
		if (m_completeTask == null) 
		{
			m_completeTask = new List<Decompresser>();
		}
		
		m_completeTask.Add(decompresser);
	}

	/// <summary>
	/// Returns 0 between jobs, when no job is current.
	/// </summary>
	public float GetCurrentItemProgress()
	{
		if (m_currentTask != null) 
		{
			return m_currentTask.GetProgress();
		}

		return 0;
	}

	/// <summary>
	/// Notifies the delegate first, then files the job as completed so the next progress report
	/// counts it.
	/// </summary>
	public void DecompressSuccess(Decompresser decompresser, string path)
	{
		if (m_delegate != null) 
		{
			m_delegate.SingleDecompressSuccess(decompresser, path);
		}
		Debug.Log("Decompress Success for file = " + decompresser.GetFileName() + " At Path = " + decompresser.GetFilePath());
		AddIntoCompletedList(decompresser);
	}

	/// <summary>
	/// Notifies the delegate first, then files the job as failed so a resume or retry can run it
	/// again.
	/// </summary>
	public void DecompressFailed(Decompresser decompresser, string e)
	{
		if (m_delegate != null) 
		{
			m_delegate.SingleDecompressFailed(decompresser,e);
		}
		Debug.Log("Downloading Failed for file = " + decompresser.GetFileName() + " From path = " + decompresser.GetFilePath());
		AddIntoFailedList(decompresser);
	}
    }
    
}
