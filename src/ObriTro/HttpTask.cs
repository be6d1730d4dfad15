/*
 * Performs one HTTP request with Unity's WWW and passes the resulting HttpResponse to the
 * callback. POST bodies are zlib-compressed, base64-encoded, wrapped as JSON under GB_ZIP_DATA and
 * AES-encrypted. A salted checksum and, for non-auth servers, an encrypted player key are appended
 * to the URL. A request that makes no progress for 15 seconds is treated as a timeout. ObriTro and
 * auth replies must match a header checksum, then are decompressed and parsed. EndRequest clears
 * the flag that UntilDone polls, which lets HttpService move on to its next task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ionic.Zlib;
using JsonFx.Json;
using UnityEngine;
using UnityExtensions;

namespace ObriTro
{
    public class HttpTask
    {
        public static event BELRENEXAction OnHttpRequestStarted;
        public static event BELRENEXAction OnHttpRequestFailed;
        public static event BELRENEXAction OnHttpRequestSucceed;

        public static event BELRENEXAction OnForceUpdateRequired;

        /// <summary>
        /// Minimum duration of a request. A reply faster than 0.4 s is held until 0.4 s have
        /// passed, e.g. a 0.1 s reply waits another 0.3 s.
        /// </summary>
        private readonly float m_minTime = 0.4f;
        /// <summary>
        /// Seconds the download progress may stay unchanged before the request counts as timed out.
        /// The counter resets on every progress change, so this is not a limit on total time.
        /// </summary>
        private readonly float m_timeOut = 15;

        private BELRENEXAction m_callback;

        private string m_requestUri;
        private string m_cookie;
        private float m_requestTime;
        private RequestType m_requestType;


        private int m_tag;


        private HttpResponse m_responseObj;
        private ServerType m_serverType;

        private bool m_forceRetry;

        private bool m_showError;

        private bool m_WaitMeta;

        /// <summary>
        /// True from construction until EndRequest. Requesting polls it every frame.
        /// </summary>
        private bool m_requesting;

        private byte[] m_postBytes;

        /// <summary>
        /// Static strings shared by every task, which must be set before a request that needs them.
        /// security_salt feeds both the URL checksum and the reply check. The e_ pair encrypts auth
        /// bodies and the player key, and the p_ pair encrypts other bodies. Each token and IV is
        /// base64-decoded on every use.
        /// </summary>
        public static string security_salt;
        public static string e_token;
        public static string e_iv;
        public static string p_token;
        public static string p_iv;

        public HttpTask(string url, int tag, ServerType type, BELRENEXAction callback, bool retry, bool showError, bool waitMetaUpdated = false)
        {
            m_callback = callback;
            m_requestUri = url;
            m_requesting = true;
            m_requestType = RequestType.GET;
            m_tag = tag;
            m_serverType = type;
            m_forceRetry = retry;
            m_showError = showError;
            m_WaitMeta = waitMetaUpdated;
        }

        public HttpTask(string url, string postData, int tag, ServerType type, BELRENEXAction callback, bool retry, bool showError, bool waitMetaUpdated = false)
        {
            Debug.LogError("POSTDATA " + postData);
            m_callback = callback;
            m_requestUri = url;
            m_requesting = true;
            m_requestType = RequestType.POST;
            // Only the raw UTF-8 bytes are stored here. Request compresses and encrypts them when
            // it sends.
            m_postBytes = new UTF8Encoding().GetBytes(postData);
            m_tag = tag;
            m_serverType = type;
            m_forceRetry = retry;
            m_showError = showError;
            m_WaitMeta = waitMetaUpdated;
        }

        public string RequestUri { get { return m_requestUri; } }
        public string Cookie { get { return m_cookie; } }
        /// <summary>
        /// Each read wraps a fresh Requesting loop, so it can be read before or after the request
        /// starts and resumes once m_requesting turns false.
        /// </summary>
        public Coroutine UntilDone { get { return Task.Create(Requesting()).UntilDone; } }
        public HttpResponse Response { get { return m_responseObj; } }


        public void StartRequest()
        { 
            // Fires the global started event, then runs Request as its own task. Completion is
            // signalled only through EndRequest.
            OnHttpRequestStarted.InvokeEvent();
            Task.Create(Request(m_requestUri, m_postBytes));
        }

        private IEnumerator Request(string url, byte[] postData = null)
        {
            string strPostData = string.Empty;
            UTF8Encoding encoding = new UTF8Encoding();
            Dictionary<string, string> header = new Dictionary<string,string>();
            header.Add ("Content-Type", "application/json");

            // Only POST tasks carry bytes, so a GET skips both the body pipeline and the URL
            // checksum.
            if (postData != null) {
                byte[] compressed = ZlibStream.CompressBuffer(postData);
				string encodedStr = ObriTroUtilities.EncodeBytesToBase64(compressed);
                var dictData = new Dictionary<string, object>();
                dictData.Add("GB_ZIP_DATA", encodedStr);
                strPostData = JsonWriter.Serialize(dictData);
                AesEncryption aes;
                // Auth bodies use the e_ key pair, and every other server type uses the p_ pair.
                if(m_serverType == ServerType.BELRENEXAuth) {
                    aes = new AesEncryption(Convert.FromBase64String(e_token), Convert.FromBase64String(e_iv));
                } else {
                    aes = new AesEncryption(Convert.FromBase64String(p_token), Convert.FromBase64String(p_iv));
                }
                string finalString = aes.EncryptStringToBase64_Aes(strPostData);
                postData = encoding.GetBytes(finalString);
                Debug.LogError("Sending data to server:" + finalString);
            }
            // The checksum covers the JSON text before encryption, not the bytes actually sent.
            // Parameters are appended with "&", so the URL is expected to already have a query
            // string.
            if(postData != null && security_salt != null) {
                url = url + "&BELRENEX_CHECKSUM=" + ObriTroUtilities.calculateServerChecksum(encoding.GetBytes(strPostData), security_salt);
            }

            // Every non-auth request, GET or POST, carries the game state's player key, encrypted
            // with the e_ pair and URL-escaped.
            if(m_serverType != ServerType.BELRENEXAuth) {
                AesEncryption aes = new AesEncryption(Convert.FromBase64String(e_token), Convert.FromBase64String(e_iv));
                url = url + "&BELRENEX_PLAYER=" + WWW.EscapeURL(aes.EncryptStringToBase64_Aes(GameUtility.GetGameStateManager().m_GB_DEFAULT.player_key));
            }

			WWW www = null;
            // A GET goes without headers. A POST sends the encrypted base64 text with a JSON
            // content type.
            if(m_requestType == RequestType.GET)
            	www = new WWW(url);
            else
				www = new WWW(url, postData, header);

            using (www)
            {
                float startTime = Time.time;

                float unChangeTime = 0;
                float previousProgress = 0;
                float progress = 0;

                // Stall detection: if progress stays at 0.5 for 15 s of frame time, unChangeTime
                // reaches 15 and the loop exits while isDone is still false.
                while (!www.isDone && unChangeTime < m_timeOut)
                {
                    progress = www.progress;
                    if (previousProgress != progress)
                    {
                        unChangeTime = 0;
                        previousProgress = progress;
                    }
                    else
                    {
                        unChangeTime += Time.deltaTime;
                    }

                    yield return null;
                }

                m_requestTime = Time.time - startTime;

                if (m_requestTime < m_minTime)
                {
                    yield return new WaitForSeconds(m_minTime - m_requestTime);
                }

                // Anything short of a stall is handled as a reply, whether it succeeded or not.
                if (unChangeTime < m_timeOut)
                {
                    // The cookie is stored only when the reply sets one, so Cookie stays null for
                    // a task whose reply has none.
                    if (www.responseHeaders.ContainsKey("SET-COOKIE"))
                    {
                        m_cookie = www.responseHeaders["SET-COOKIE"];
                    }

                    bool validResponse = false;

                    // ObriTro and auth responses are valid only when security_salt is set and the
                    // GB_CHECKSUM header equals the checksum of the raw body. If the salt or
                    // header is missing, the response fails. Other server types only need an empty
                    // error.
                    if (string.IsNullOrEmpty(www.error))
                    {
                        if(m_serverType == ServerType.ObriTro || m_serverType == ServerType.BELRENEXAuth) {
                            if (security_salt != null) {
								string computed = ObriTroUtilities.calculateServerChecksum(www.bytes, security_salt);

								//Check GB_CHECKSUM to validate the response.
								if (www.responseHeaders.ContainsKey ("GB_CHECKSUM")) {
									string checksum = www.responseHeaders ["GB_CHECKSUM"];
									validResponse = computed.Equals (checksum);
								}
                            }
						}
						else {
							validResponse = true;
						}
                    }

                    if (validResponse)
                    {
                        // These replies are zlib data holding the whole HttpResponse JSON. The
                        // uncompressed text is also kept in ResponseData.
                        if (m_serverType == ServerType.ObriTro || m_serverType == ServerType.BELRENEXAuth) {
                            string uncompressed = ZlibStream.UncompressString(www.bytes);
                            Debug.LogError(uncompressed);
                            HttpResponse response = JsonReader.Deserialize<HttpResponse>(uncompressed);
                            m_responseObj = response;
                            response.ResponseData = uncompressed;
                            response.ServerType = m_serverType;
                            response.Status = StatusCode.SUCCESS;
                        } else {
                            string data;
                            // GameServer replies are compressed data only, while other types are
                            // read as plain text. Either way a fresh HttpResponse carries just the
                            // data.
                            if(m_serverType == ServerType.GameServer) {
                                data = ZlibStream.UncompressString(www.bytes);
                            } else {
                                data = www.text;
                            }
                            m_responseObj = new HttpResponse();
                            m_responseObj.ResponseData = data;
                            m_responseObj.ServerType = m_serverType;
                            m_responseObj.Status = StatusCode.SUCCESS;
                        }

                        m_responseObj.url = url;
                        // post_data records the encrypted text that was sent, because postData was
                        // replaced above, not the original body.
                        if(postData != null) {
                            m_responseObj.post_data = Encoding.UTF8.GetString(postData);
                        }

                        m_responseObj.print();

                        EndRequest(true);
                    }
                    else
                    {
                        Debug.LogError("Request Failed For URL " + url);
                        Debug.LogError("Error is " + www.error);

                        // Default failure response, which the parsed 400 body below can overwrite
                        // in part.
                        m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "Server not available!\nPlease try again");

                        // Only this exact error string triggers body parsing. Any other error
                        // keeps the UNKNOWN default.
                        if (string.Compare(www.error, "400: Bad Request") == 0)
                        {
                            string errorString = Encoding.UTF8.GetString(www.bytes);
                            // The 400 body is JSON whose numeric code is cast straight to
                            // StatusCode; an empty or non-JSON body keeps the default.
                            ErrorResponse res = null;
                            try { res = JsonReader.Deserialize<ErrorResponse>(errorString); } catch (Exception) { }
                            if (res != null) {
                                Debug.LogError("Codes: " + res.code);
                                m_responseObj.Status = (StatusCode)res.code;
                                m_responseObj.Message = res.message;
                                Debug.LogError("Status: " + m_responseObj.Status + " Message: " + res.message);
                            }
                        }
                        HandleError();
                    }
                }
                else
                {
                    // A timeout gets UNKNOWN status with a small JSON message, then ends the
                    // request as failed.
                    m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "{\"status\":\"Time out\"}");

                    HandleTimeout();
                }
            }
        }

        private IEnumerator Requesting()
        {
            // Yields once per frame until EndRequest clears the flag.
            while (m_requesting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The flag is cleared before the callback runs, so waiters on UntilDone see the request as
        /// done on their next check. The callback gets the response, the tag and this task, and the
        /// global success or failure event fires afterwards.
        /// </summary>
        private void EndRequest(bool success)
        {
            m_requesting = false;
            m_callback.InvokeEvent(m_responseObj, m_tag, this);

            if (success)
            {
                OnHttpRequestSucceed.InvokeEvent();
            }
            else
            {
                OnHttpRequestFailed.InvokeEvent();
            }
        }

        private void HandleTimeout()
        {
            EndRequest(false);
        }

        /// <summary>
        /// Every error ends the request, with the callback and failure event, so the queue goes on.
        /// </summary>
        private void HandleError()
        {
            if (ObriTroUtilities.IsNetworkNotAvailable() && m_showError)
            {
                EndRequest(false);
                return;
            }

            if (m_responseObj.Status == StatusCode.Forbidden)
            {

                var sceneService = Service.Get<SceneService>();

                if (sceneService.CurrentScene != sceneService.StartScene && !PlayerStatus.SessionInvalid)
                {
                    Debug.Log("Error and session is not valid. show a popup");
                    EndRequest(false);
                }
                else {
                    EndRequest(false);
                }
            }
            else if (m_forceRetry || m_showError)
            {
                EndRequest(false);
            }
            else
            {
                EndRequest(false);
            }
        }
    }
}
