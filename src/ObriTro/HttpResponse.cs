/*
 * Holds one server reply: a ResponseStatus with code, message and time, the raw body, and
 * call_data, a Base64 payload that GetDecodedResponse decrypts with AES. Status and Message create
 * an empty ResponseStatus on first access, so they never read through null. IsSuccess and Time
 * return false or 0 when no status exists. The key and IV come from static HttpTask fields, with
 * the flag choosing the login pair or the other pair.
 */
using UnityEngine;
using UnityExtensions;

namespace ObriTro
{
	public class HttpResponse
	{
		public ResponseStatus status_data;
		public string raw_data;
		public string call_data;
		
		private ServerType server_type;
		public string post_data;
		public string url;

		public string sync_data;
		
		public HttpResponse()
		{
			// The parameterless constructor defaults to BELRENEXLive, while the error constructor
			// leaves the server type at its enum default.
			ServerType = ServerType.BELRENEXLive;
		}
		
		public HttpResponse(StatusCode errorCode, string msg)
		{
			status_data = new ResponseStatus (errorCode, msg);
		}
		
		public StatusCode Status
		{
			get
			{
				if (status_data == null)
				{
					status_data = new ResponseStatus();
				}
				return status_data.status_no;
			}
			set
			{
				if (status_data == null)
				{
					status_data = new ResponseStatus();
				}
				status_data.status_no = value;
			}
		}
		

		public string Message {
			get {
					if ( status_data == null)
					{
						status_data = new ResponseStatus();
					}
					return status_data.status_message; 
				}
			set
			{
				if ( status_data == null)
				{
					status_data = new ResponseStatus();
				}
				status_data.status_message = value;
			}
		}

		public string ResponseData
		{
			get
			{
				return raw_data;
			}
			set
			{
				raw_data = value;
			}
		}
		
		public long Time()
		{
			if (status_data != null) {
				// The time is printed to text and parsed as Int64, so it must print as a whole
				// number.
				return System.Convert.ToInt64( status_data.time.ToString());
			} else {
				return 0;
			}
		}
		
		public ServerType ServerType {
			get {
				return server_type;
			}
			set {
				server_type = value;
			}
		}
		
		
		
		public bool IsSuccess()
		{
			
			if (status_data != null) {
				// A missing status counts as failure, just like any code other than OK.
				return ((status_data.status_no == StatusCode.OK) ? true : false );
			} else {
				return false;
			}
		}
		
		public void print()
		{
			
    	}

		public virtual string GetDecodedResponse (bool isLoginResponse = false)
		{
		
			// call_data must be valid Base64; FromBase64String throws FormatException otherwise,
			// and ArgumentNullException when it is null.
			byte[] cipherBytes = System.Convert.FromBase64String (call_data);

			AesEncryption encryption;

			if (isLoginResponse == true) {
				encryption = new AesEncryption (System.Convert.FromBase64String (HttpTask.e_token), System.Convert.FromBase64String (HttpTask.e_iv));
			} else {
				encryption = new AesEncryption (System.Convert.FromBase64String (HttpTask.p_token), System.Convert.FromBase64String (HttpTask.p_iv));
			}
			
			return encryption.DecryptStringFromBytes_Aes (cipherBytes);
		}
	}
}
