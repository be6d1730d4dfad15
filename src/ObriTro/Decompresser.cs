/*
 * Unpacks one archive from filePath/fileName into outputPath on a worker thread through lzip.
 * Progress is the ratio of the counter in m_progress to the size read in the constructor.
 * m_progress is a one-element array handed to lzip on the worker and read by GetProgress on the
 * caller's thread. When the worker finishes, it calls the delegate's DecompressSuccess or
 * DecompressFailed on that worker thread.
 */
using System;
using System.Threading;
using UnityEngine;

namespace ObriTro
{
	[Serializable]
	public sealed class Decompresser
	{
		[SerializeField]
		private string									m_filePath;

		[SerializeField]
		private string									m_fileName;
		
		[SerializeField]
		private string									m_outputPath;

		[SerializeField]
		private long									m_totalFileSize;
		
		private Thread									m_thread;
        private IDecompresser							m_delegate;
		
		private int[] 									m_progress = new int[1];
		
		public Decompresser(string filePath, string fileName, string outputPath, IDecompresser d = null)
		{
			m_filePath = filePath;
			m_fileName = fileName;
			m_outputPath = outputPath;
			
			// get uncompress file(.unity3d) size.
			m_totalFileSize = lzip.getFileInfo(filePath + "/" + fileName, null, null);
			
			m_thread   = null;
			m_delegate = d;
		}

		public void SetDelegate(IDecompresser d)
		{
			m_delegate = d;
		}

		public Thread StartDecompress()
		{
			// Only the first call starts a thread; later calls return the same one, so each
			// instance decompresses once.
			if (m_thread == null)
			{
				m_thread = new Thread(decompressFunc);
				m_thread.Start();
			}
			return m_thread;
		}
		
		public string GetFileName()
		{
			return m_fileName;
		}
		
		public string GetFilePath()
		{
			return m_filePath;
		}
		
		public string GetOutputPath()
		{
			return m_outputPath;
		}
		
		public void Invalidate()
		{
		}

		public float GetProgress()
		{
			// For example, 5,000,000 of 20,000,000 gives 0.25.
			return (float)m_progress[0] / (float)m_totalFileSize;
		}
		
		private void decompressFunc()
		{
			int ret = lzip.decompress_File(m_filePath + "/" + m_fileName, m_outputPath + "/", null, null, m_progress);

			// Only a return of 1 counts as success; any other code goes to DecompressFailed as
			// text.
			if (ret == 1)
			{
				Debug.Log("Unzip Completed ");
				if (m_delegate != null)
					m_delegate.DecompressSuccess(this, m_outputPath);
			}
			else
			{
				Debug.LogError("Unzip Failed: " + ret.ToString());
				if (m_delegate != null)
					m_delegate.DecompressFailed(this, ret.ToString());
			}
		}
	}
}
