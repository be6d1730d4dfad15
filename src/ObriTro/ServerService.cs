/*
 * Builds the game's server requests: each method joins ObriTroDomain.GameServerBaseUrl with an
 * endpoint path, packs its arguments into a string-keyed dictionary, turns that into post data
 * with ObriTroUtilities.GetPostData, and hands it to the shared HttpService with the caller's tag
 * and callback, returning the HttpTask it gets back. GetTime is the only GET request and carries
 * no body. Session alone sets static HttpTask fields before posting.
 */
using System.Collections.Generic;

namespace ObriTro {
	public class ServerService : CSingleton
	{
		public Player m_player;

		public ServerService()
		{}

		void Awake()
		{
			// m_player is assigned only here, so it stays null until Awake runs; the empty
			// constructor does not set it.
			m_player = new Player ();
		}

		#region Http methods

		public HttpTask GetTime(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetTimeUrl;
			return Service.Get<HttpService>().GET(url, tag, ServerType.BELRENEXAuth, callback);
		}
			
	
		/// <summary>
		/// Register posts the device guid and a client time; it goes to the BELRENEXAuth server
		/// type, like GetTime.
		/// </summary>
		public HttpTask Register(int tag, string guid, long time, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.RegisterUrl;

			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add("guid", guid);
			body.Add("time", time);

			// Register and Session use the one-argument GetPostData overload, while the other
			// posts pass false as a second argument.
			string postData = ObriTroUtilities.GetPostData(body);
			return Service.Get<HttpService>().POST(url, postData, tag, ServerType.BELRENEXAuth, callback, false, false, false);
		}

		//To get access token from refresh token
		public HttpTask Session(int tag, string refresh_token, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.SessionUrl;
			// The static p_token and p_iv are filled from the saved game data's salt and iv before
			// POST is called; being static, they are shared by all HttpTask instances and stay set
			// after this call.
			HttpTask.p_token = GameUtility.GetGameData ().salt;
			HttpTask.p_iv = GameUtility.GetGameData ().iv;

			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add("refresh_token", refresh_token);

			string postData = ObriTroUtilities.GetPostData(body);
			// Session is the only request here whose last POST flag is true; every other POST
			// passes false for all three flags.
			return Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false,false,true);
		}
			

		public HttpTask GetDownloadLink(int tag, string p_packageId, BELRENEXAction callback = null) 
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetDownloadLinkUrl;

			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add("package_id", p_packageId);

			string postData = ObriTroUtilities.GetPostData(body,false);
			return Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false,false,false);
		}

		public HttpTask GetUpdate(int tag, int p_packageId, BELRENEXAction callback = null) 
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetUpdateUrl;

			Dictionary<string, object> body = new Dictionary<string, object>();
			// GetUpdate sends an int under package_id, while GetDownloadLink sends a string under
			// the same key.
			body.Add("package_id", p_packageId);

			string postData = ObriTroUtilities.GetPostData(body,false);
			return Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false,false,false);
		}

		public HttpTask BuyInAppPurchase(int tag, string ip_in_app_purchase_id, string receipt, string signature, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.BuyInAppPurchase;

			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add("in_app_purchase_id", ip_in_app_purchase_id);
			// The receipt is sent under the key transaction_details.
			body.Add("transaction_details", receipt);
			body.Add("signature", signature);

			string postData = ObriTroUtilities.GetPostData(body,false);
			return Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false,false,false);
		}

		public HttpTask CheckForUpdates(int tag, BELRENEXAction callback = null) 
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.CheckForUpdateUrl;
			// No fields are sent, so null is passed as the dictionary.
			string postData = ObriTroUtilities.GetPostData(null, false);
			return Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false,false,false);
		}
		#endregion
	}
}
