/*
 * Tracks a set of tasks so a caller can pause, resume or wait for all of them together. Tasks come
 * from addTask or from startMonitorTask, which starts the coroutine on the monitor's
 * MonoBehaviour; the default constructor uses the TaskManager service for that. Yielding
 * allTasksDone waits until stillRunning finds none running, after which the list is cleared.
 */
using UnityEngine;
using ObriTro;
using UnityExtensions;
using System.Collections.Generic;
using System.Collections;

public class TaskMonitor {

    private List<Task> m_tasks;
    private MonoBehaviour m_mono;
    private bool m_areRunning;

    public TaskMonitor ()
    {
        m_tasks = new List<Task>();
        m_mono = Service.Get<TaskManager>();
    }

    public TaskMonitor (MonoBehaviour mono)
    {
        m_tasks = new List<Task>();
        m_mono = mono;
    }

    public bool areRunning
    {
        get
        {
            return m_areRunning;
        }
    }

    public int count
    {
        get
        {
            return m_tasks.Count;
        }
    }

	/// <summary>
	/// Each read starts a new stillRunning coroutine.
	/// </summary>
	public Coroutine allTasksDone{
		get {
            return m_mono.StartCoroutine(stillRunning());
		}
	}
    
    public void pause()
    {
        foreach (Task task in m_tasks)
        {
            if (task != null)
            {
                task.Pause();
            }
        }
    }

    public void unPause ()
    {
        foreach (Task task in m_tasks)
        {
            if (task != null)
            {
                task.UnPause();
            }
        }
    }

    public void addTask (Task task)
    {
        m_tasks.Add(task);
    }

    public void startMonitorTask (IEnumerator coroutine)
    {
        Task task = m_mono.StartTask(coroutine);
        m_tasks.Add(task);
    }

    public void reset () 
    {
        m_tasks.Clear();
    }

    /// <summary>
    /// Each frame, tasks ahead of the first one still running are collected and removed from
    /// m_tasks. The loop ends on the frame no task is running, then waits one more frame before
    /// reset empties the list; an empty list ends after those two frames.
    /// </summary>
    public IEnumerator stillRunning () {
        m_areRunning = true;
        List <Task> finishedTaskList = new List<Task>();

		while (m_areRunning) {

            bool anyRunning = false;

			foreach (Task task in m_tasks) {
                if (task.Running)
                {
                    anyRunning = true;
                    break;
                }
                finishedTaskList.Add(task);
			}
            m_areRunning = anyRunning;

            foreach(Task finishedTask in finishedTaskList)
            {
                m_tasks.Remove(finishedTask);
            }

			yield return null;
		}
        yield return null;
        reset();
    }
}
