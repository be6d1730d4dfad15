/*
 * Runs a list of Downloader jobs one after another or in fixed-size batches, as one coroutine
 * wrapped in a Task. It reports progress and a final failure count to an optional IMultiDownloader
 * delegate. Each Downloader gets this object as its delegate, and DownloadSuccess and
 * DownloadFailed sort finished jobs into completed and failed lists, from which every progress
 * figure is counted. SetParallelTask must be called before StartDownloading to use batches, and
 * failed jobs can be run again with resumeFailedRequest or retryFailedRequest.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace ObriTro
{
    public sealed class MultiDownloader : IDownloader
    {
        [SerializeField]
        List<Downloader> m_taskQueue;

        IMultiDownloader m_delegate;

        [SerializeField]
        bool m_idle=true;

        Task m_task;

        List<Downloader> m_failedTask;
        
        List<Downloader> m_completeTask;

        /// <summary>
        /// This is the progress denominator; it is set from the queue size at construction and only
        /// reset by retryFailedRequest.
        /// </summary>
        int m_totalTasks;

        /// <summary>
        /// A value of 0 means one job at a time; any positive value is the batch size.
        /// </summary>
        int m_parallel_load;

        MonoBehaviour  m_mono;

        /// <summary>
        /// This is only set in sequential mode, so GetCurrentItemProgress reports 0 during batch
        /// downloads.
        /// </summary>
        Downloader m_currentTask;

        private MultiDownloader(){}

        public MultiDownloader(List<Downloader> p_tasks,IMultiDownloader d=null)
        {
            m_taskQueue=p_tasks;
            m_delegate=d;
            m_totalTasks = m_taskQueue.Count;
            m_task = null;
            m_parallel_load = 0;
        }

        public int TotalTask
        {
            get
            {
                return m_totalTasks;
            }
        }
        void Awake()
        {

        }

        public void SetParallelTask(int parallel_load,MonoBehaviour mono)
        {
            m_parallel_load = parallel_load;
            m_mono = mono;
        }

        public void SetDelegate(IMultiDownloader d)
        {
            m_delegate=d;
        }

        public Task StartDownloading(bool decompress=false)
        {
            UnityEngine.Debug.Log("Starting DL");
            // A second call while a run is active returns the same Task instead of starting
            // another run.
            if(m_idle && m_task==null)
            {
                m_idle=false;
                m_task=Task.Create(ProcessHttpTaskQueue(decompress));
            }               
            return m_task;
        }

        /// <summary>
        /// Stops the run but keeps the failed list, the completed list and any jobs still queued,
        /// so a later StartDownloading continues with what is left.
        /// </summary>
        public void  Invalidate()
        {
            if(m_task != null)
            {
                m_task.Kill();
            }
            m_task = null;
            m_idle=true;
        }

        /// <summary>
        /// Runs only the failed jobs again and keeps the completed list and m_totalTasks. With 10
        /// jobs and 3 failures, progress restarts at 7 complete of 10. Returns null when nothing
        /// failed.
        /// </summary>
        public Task  resumeFailedRequest(bool decompress=false)
        {
            if(m_failedTask!=null && m_failedTask.Count>0)
            {						
                if(m_task!=null)
                {
                    m_task.Kill();
                }
                m_task=null;
                m_idle=true;
                // The failed list becomes the queue and the field is nulled, so new failures
                // collect in a fresh list.
                m_taskQueue = m_failedTask;
                m_failedTask=null;
                return StartDownloading(decompress);
            }
            return null;
        }

        /// <summary>
        /// Works like resumeFailedRequest, but clears the completed list and makes the total the
        /// failed count, so the same case reports 0 of 3.
        /// </summary>
        public Task retryFailedRequest(bool decompress=false)
        {
            if(m_failedTask!=null && m_failedTask.Count>0)
            {						
                if(m_completeTask != null)
                {
                    m_completeTask.Clear ();
                }
                if(m_task!=null)
                {
                    m_task.Kill();
                }
                m_task=null;
                m_idle=true;
                m_taskQueue = m_failedTask;
                m_failedTask=null;
                m_totalTasks = m_taskQueue.Count;
                return StartDownloading(decompress);
            }
            return null;
        }

        public int GetFailedCount()
        {
            if(m_failedTask!=null)
            {
                return m_failedTask.Count;
            }
            return 0;
        }

        IEnumerator ProcessHttpTaskQueue(bool decompress=false)
        {                
            if(m_parallel_load == 0)
            {
                while(m_taskQueue != null && m_taskQueue.Count > 0 && !m_idle)
                {
                    Downloader downloader = m_taskQueue[0];
                    m_currentTask = downloader;
                    downloader.SetDelegate(this);
                    downloader.Invalidate();
                    // Waits until this download ends. The job leaves the head only afterwards, so
                    // an Invalidate during the wait leaves it queued to start again.
                    yield return downloader.StartDownload(decompress).UntilDone;
                    m_taskQueue.RemoveAt (0);
                    m_currentTask = null;
                    if(m_delegate != null)
                    { 
                        // In sequential mode, progress is reported here once per job, from the
                        // lists the callbacks fill.
                        int completeCount = m_completeTask == null ? 0 : m_completeTask.Count;

                        int failedCount = m_failedTask == null ? 0 : m_failedTask.Count;
                        m_delegate.DownloadProgress(completeCount, failedCount, m_totalTasks);                       
                    }
                }
                m_idle = true;
                if(m_delegate!=null) 
                {
                    int failCount = m_failedTask == null ? 0 : m_failedTask.Count;
                    m_delegate.AllDownloadComplete(failCount);
                }
            }
            else
            {
                while(m_taskQueue != null && m_taskQueue.Count > 0 && !m_idle)
                {
                    ParallelTasks pTask = new ParallelTasks(m_mono);
                    // Takes up to m_parallel_load jobs from the head. With 5 jobs and a load of 2,
                    // the batches are 2, 2 and 1, and each batch must finish before the next
                    // starts.
                    for(int i=0; i<m_parallel_load; i++)
                    {
                        if(m_taskQueue.Count>0)
                        {
                            Downloader downloader = m_taskQueue[0];
                            downloader.SetDelegate(this);
                            downloader.Invalidate();
                            pTask.addTask(downloader.StartDownload(decompress));
                            m_taskQueue.RemoveAt (0);
                        }
                    }
                    pTask.Start();
                    yield return pTask.UntilDone;
                }
                if(m_delegate!=null) 
                {
                    int failCount = m_failedTask == null ? 0 : m_failedTask.Count;
                    m_delegate.AllDownloadComplete(failCount);
                }
            }
        }

        void AddIntoFailedList(Downloader downloader)
        {
            if(m_failedTask == null)
            {
                m_failedTask = new List<Downloader> ();
            }
            m_failedTask.Add (downloader);
        }

        void AddIntoCompletedList(Downloader downloader)
        {
            if (m_completeTask == null) 
            {
                m_completeTask = new List<Downloader>();
            }
            m_completeTask.Add (downloader);
        }

        public void  DownloadSuccess(Downloader downloader, WWW www, string path)
        {
            if(m_delegate != null)
            {
                m_delegate.SingleDownloadSuccess(downloader, www, path);
            }
            UnityEngine.Debug.Log("Downloading Success for file = " + downloader.GetFileName() + " At Path = " + downloader.GetCompletePath());
            AddIntoCompletedList(downloader);
            // Progress goes out from here only in batch mode, since the sequential loop reports it
            // itself after each job.
            if(m_delegate != null && m_parallel_load > 0)
            {
                int completeCount = m_completeTask == null ? 0 : m_completeTask.Count;
                int failedCount = m_failedTask == null ? 0 : m_failedTask.Count;
                m_delegate.DownloadProgress(completeCount, failedCount, m_totalTasks);
            }

        }

        public void  DownloadFailed( Downloader downloader, WWW www)
        {
            if(m_delegate != null)
            {
                m_delegate.SingleDownloadFailed(downloader, www);
            }
            UnityEngine.Debug.Log("Downloading Failed for file = " + downloader.GetFileName() + " From url = " + downloader.GetUrl());
            AddIntoFailedList(downloader);
            if(m_delegate != null && m_parallel_load > 0)
            {
                int completeCount = m_completeTask == null ? 0 : m_completeTask.Count;
                int failedCount = m_failedTask == null ? 0 : m_failedTask.Count;
                m_delegate.DownloadProgress(completeCount, failedCount, m_totalTasks);
            }
        }

        public float GetCurrentItemProgress()
        {
            if (m_currentTask != null)
                return m_currentTask.GetProgress ();
            return 0f;
        }
    }
}
