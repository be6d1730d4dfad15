/*
 * Wraps a native Android helper class, reached through one lazily created AndroidJavaObject, for
 * the app version and a UUID, and stores named strings in PlayerPrefs. Values pass through the
 * Encrypt extension before saving and Decrypt after loading, under keys of the form service+key;
 * player key, player tokens and session tokens all use the service name tokens.
 */
using System.Text;
using UnityEngine;
using UnityExtensions;

public sealed class UtilityBinding
{
	private static AndroidJavaObject m_BindingWrapper;
	private static AndroidJavaObject BindingWrapper 
	{
		get 
		{
			if(m_BindingWrapper == null)
			{
				// The Java object is created on first use and then reused for every call.
				m_BindingWrapper = new AndroidJavaObject("com.unity.GameClasses.BindingUtility");
			}
			return m_BindingWrapper;
		}
	}
	public static string getBundleVersion()	
	{
		return BindingWrapper.Call<string>("getAppVersionName");
	}

	public static string getUUID()	
	{
		return BindingWrapper.Call<string>("getUUID");
	}

	public static void storeInKeychain(string service, string key, string secret) {
		// A null or empty value returns early, leaving any earlier stored value in place.
		if (string.IsNullOrEmpty (secret)) {
			return;
		}
		secret = secret.Encrypt ();
		PlayerPrefs.SetString (service+"+"+key, secret);
		PlayerPrefs.Save ();
	}

	public static string getFromKeychain(string service, string key) {
		string secret = PlayerPrefs.GetString (service+"+"+key);
		// A missing key yields PlayerPrefs' empty default, which is returned without decrypting.
		if (string.IsNullOrEmpty (secret)) {
			return string.Empty;;
		} else {
			return secret.Decrypt ();
		}
	}

	public static void deleteFromKeychain(string service, string key) {
		PlayerPrefs.DeleteKey (service+"+"+key);
	}


	static string ServiceName {
		get {
			return "tokens"; //Just some identifier name as requirement for storage
		}
	}

	//To store player key in mobile
	public static void storePlayerKey(string playerKey) {
		storeInKeychain (ServiceName, "KEY", playerKey);
	}
	//To get player key from mobile
	public static string getPlayerKey() {
		return getFromKeychain (ServiceName, "KEY");
	}
	//To delete player key from mobile
	public static void deletePlayerKey() {
		deleteFromKeychain (ServiceName, "KEY");
	}

	public static void storePlayerToken(string key, string token)
	{
		storeInKeychain (ServiceName, key, token);
	}

	public static string getPlayerToken(string key)
	{
		return getFromKeychain (ServiceName, key);
	}

	public static void storeSessionToken(string key, string token)
	{
		// The s_ prefix keeps session tokens apart from player tokens: key abc is stored as
		// tokens+s_abc rather than tokens+abc.
		key = "s_" + key;
		storeInKeychain (ServiceName, key, token);
	}

	public static string getSessionToken(string key)
	{
		key = "s_" + key;
		return getFromKeychain (ServiceName, key);
	}
}
