/*
 * Runs a UnityEngine WWW request inside a coroutine wrapped by Task, tracks progress every frame,
 * and writes the finished bytes to disk before reporting. StartDownload creates the task once.
 * Invalidate kills the task and clears the field, so a later StartDownload begins again. With
 * decompress set, the folder is replaced by Application.persistentDataPath before writing, and a
 * trailing slash is added, so GetCompletePath reflects the final location after success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObriTro
{
	/// <summary>
	/// Downloads one URL through a coroutine Task and reports failure or success to the delegate; a
	/// stall past the timeout counts as a failure.
	/// </summary>
	[Serializable]
	public sealed class Downloader
	{
		private IDownloader								m_delegate;
		
		[SerializeField]
		private string                                  m_url;
		
		[SerializeField]
		private string									m_localPath;
		
		[SerializeField]
		private string									m_fileName;
		
		private int										m_tag;
		private Task									m_task;
		private float                                   m_progress;

		private float									m_timeOut = 20.0f; // in seconds
		
		public Downloader(string url, string localPath, string localFileName, int tag, IDownloader d = null)
		{
			m_delegate  = d;
			m_url       = url;
			m_localPath = localPath;
			m_fileName  = localFileName;
			m_tag       = tag;
			m_task      = null;
		}

		private Downloader()
		{
		}
		
		/**
		 * used for caching mode to notify errors.
		 */
        public void SetDelegate(IDownloader d)
        {
            m_delegate = d;
        }

		public Task StartDownload(bool decompress = false)
		{
			if (m_task == null)
			{
				m_task = Task.Create(DownloadFromUrlAndCacheCoroutine(decompress));
			}
			return m_task;
		}

		public int GetTag()
		{
			return m_tag;
		}

		public string GetFileName()
		{
			return m_fileName;
		}
		
		public string GetUrl()
		{
			return m_url;
		}
		
		public string GetCompletePath()
		{
			string path = string.Empty;
			
			// A slash is added only when the folder is non-empty and lacks one. For file "x.bin",
			// "a/b" and "a/b/" both give "a/b/x.bin", and an empty folder gives "x.bin".
			if (m_localPath != string.Empty && m_localPath[m_localPath.Length - 1] != '/')
			{
				path = m_localPath + "/" + m_fileName;
			}
			else
			{
				path = m_localPath + m_fileName;
			}
			return path;
		}
		
		public void Invalidate()
		{
			if (m_task != null)
			{
				m_task.Kill();
				m_task = null;
			}
		}
		
		public float GetProgress()
		{
			return m_progress;
		}
		
		// Coroutine
		private IEnumerator DownloadFromUrlAndCacheCoroutine(bool decompress = false)
		{
			WWW www = new WWW(m_url);
			
			float accumulatedTime = 0.0f;
			float lastTimeProgress = Time.realtimeSinceStartup;
			float lastProgress = 0.0f;
			
			while (!www.isDone)
            {
            	yield return null;
				
				// The stall clock restarts only when progress rises, so a slow download that keeps
				// moving never times out. For example, stuck at 0.4 from t=100s, it fails at the
				// first check at or after t=120s.
				if (lastProgress < www.progress)
				{
					lastProgress = www.progress;
					lastTimeProgress = Time.realtimeSinceStartup;
				}
				
				accumulatedTime = Time.realtimeSinceStartup - lastTimeProgress;
				
				if (accumulatedTime >= m_timeOut) // time out
				{
					D.Log ("File Downloader Timeout");
					
					if (m_delegate != null) {
						m_delegate.DownloadFailed(this, www);
					}
					// Disposing before yield break releases the request on this exit, because the
					// Dispose at the end is not reached.
					www.Dispose();
					yield break;
				}
				
				m_progress = www.progress; // Update progress
			}
			
			if (www.error != null)
            {
            	D.Warn ("file download failed. File URL: " + m_url);

				if (m_delegate != null) {
					m_delegate.DownloadFailed(this, www);
				}
				www.Dispose();
				yield break;
			}
			else
            {
				m_progress = 1.0f;

				if (decompress) {
					// Decompress downloads ignore the folder given to the constructor.
					m_localPath = Application.persistentDataPath;
				}

				if (m_localPath != string.Empty)
				{
					// The trailing slash lets the file path below be a plain concatenation.
					if (m_localPath[m_localPath.Length - 1] != '/')
					{
						m_localPath = m_localPath + "/";
					}
				}
				
				// Without decompress and with an empty folder, nothing is created and the file
				// name is resolved against the current directory.
				if (decompress) {
					if (!System.IO.Directory.Exists(m_localPath))
					{
							System.IO.Directory.CreateDirectory (m_localPath);
					}
				} else if (m_localPath != string.Empty) {
						System.IO.Directory.CreateDirectory (m_localPath);
				}

				// m_localPath stays the folder, so GetCompletePath gives this same path.
				string filePath = m_localPath + m_fileName;
				System.IO.File.WriteAllBytes(filePath, www.bytes);
				
				if (m_delegate != null) {

					if (decompress) {
						m_delegate.DownloadSuccess (this, www, filePath);
					} else {
						m_delegate.DownloadSuccess (this, www, filePath);
					}
				}
			}
			www.Dispose();
			System.GC.Collect ();
		}
	}
	
}
