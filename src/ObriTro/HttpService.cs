/*
 * Queues HTTP GET and POST requests as HttpTask objects and runs them one at a time on a
 * coroutine. It also offers a separate multipart file upload outside the queue. A request starts a
 * drain loop only when none is running. The loop starts the head task, waits until it is done, and
 * only then dequeues it. The idle flag, shared by the callers and the loop, is what prevents two
 * loops from running at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;
using UnityExtensions;

namespace ObriTro
{
    public class HttpService : CSingleton
    {
        /// <summary>
        /// Pending tasks. The head stays queued while it runs and is removed only after it
        /// completes, so Count includes the request in flight.
        /// </summary>
        private Queue<HttpTask> m_taskQueue = new Queue<HttpTask>();
        /// <summary>
        /// True when no drain loop is running. GET and POST check it to decide whether to start
        /// one.
        /// </summary>
        private bool m_idle = true;

        public HttpService()
        {

        }

        private void Awake()
        {
        }

        public HttpTask GET(string url, int tag, ServerType sType, BELRENEXAction callback = null, bool retry = false, bool showError = false)
        {
            if (ObriTroUtilities.IsNetworkNotAvailable())
            {
                // Returns null with no callback when the network is reported unavailable, so
                // callers must handle a null task.
                return null;
            }
			
            HttpTask task = new HttpTask(ProcessUrl(url), tag, sType, callback, retry, showError);

            m_taskQueue.Enqueue(task);
            D.Warn(m_taskQueue.Count + " server calls in the queue");
            if (m_idle)
            {
                m_idle = false;
                // Only the call that finds the service idle starts the loop. Later calls just
                // enqueue and are picked up by the loop already running.
                this.StartTask(ProcessHttpTaskQueue());
            }

            return task;
        }

        public HttpTask POST(string url, string postData, int tag, ServerType sType, BELRENEXAction callback = null, bool retry = false, bool showError = false, bool waitMeta = false) {

			if (ObriTroUtilities.IsNetworkNotAvailable()) {
				return null;
			}

            D.Error(url);
            D.Warn(postData);
            HttpTask task = new HttpTask(ProcessUrl(url), postData, tag, sType, callback, retry, showError);

            m_taskQueue.Enqueue(task);
            D.Warn(m_taskQueue.Count + " server calls in the queue");
            if (m_idle)
            {
                m_idle = false;
                this.StartTask(ProcessHttpTaskQueue());
            }

            return task;
        }


        /// <summary>
        /// Every postJson entry becomes a form field. Each file that exists is added as a zip part
        /// named by its file name, and paths that do not exist are skipped.
        /// </summary>
        public void UploadFile(string url, List<string> filePaths, Dictionary<string, string> postJson)
        {
            WWWForm form = new WWWForm();
            foreach (var keyValuePair in postJson)
            {
                form.AddField(keyValuePair.Key, keyValuePair.Value);
            }

            foreach (var filePath in filePaths)
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    var fileData = File.ReadAllBytes(filePath);
                    form.AddBinaryData((fileInfo.Name), fileData, fileInfo.Name, "application/zip");
                }
            }

            this.StartTask(UploadFileCoroutine(url, form));
        }

        private IEnumerator ProcessHttpTaskQueue()
        {
            while (m_taskQueue.Count > 0 && !m_idle)
            {
                var httpTask = m_taskQueue.Peek();

                httpTask.StartRequest();

                yield return httpTask.UntilDone;

                // The task is dequeued only after completion, so a request arriving mid-flight is
                // appended behind it and handled by this same loop.
                m_taskQueue.Dequeue();
            }

            // Setting idle after the loop ends lets the next GET or POST start a fresh loop.
            m_idle = true;
        }

        private IEnumerator UploadFileCoroutine(string url, WWWForm form)
        {
            using (WWW www = new WWW(url, form))
            {
                yield return www;
                // An empty error counts as success. The outcome is only logged and not reported to
                // any caller.
                if (string.IsNullOrEmpty(www.error))
                {
                    D.Log("File uploaded");
                }
                else
                {
                    D.Log("File upload failed");
                }
            }
        }


        /// <summary>
        /// Returns the URL unchanged.
        /// </summary>
        private string ProcessUrl(string url)
        {
            return url;
        }
    }
}
