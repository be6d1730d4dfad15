/*
 * Collects device, account and session fields into a string-keyed dictionary. The constructor
 * fills the device token, device type and client version; toDictionary always writes device,
 * language, publisher, account and version entries, and adds the rest only when set.
 */
using UnityEngine;
using System.Collections.Generic;
using ObriTro;

public sealed class GB_DEFAULT
{
	public byte device_type;
	public byte language;
	private string device_token;
	private double client_time;
	public string player_key;
	public string server_identifier;
	// account system require below attributes
	public string publisher_id;
	public string account_type;
    public string session_token;

    public string client_version;
	public GB_DEFAULT()
	{
		device_token = SystemInfo.deviceUniqueIdentifier;
		device_type = 2;
        client_version = GameData.GAME_VERSION;

    }
	public Dictionary<string, object> toDictionary()
	{
		Dictionary<string, object> dict = new Dictionary<string, object> ();

		dict.Add ("device_type", device_type);
		dict.Add ("language", language);
		dict.Add ("device_token", device_token);
        // The time is taken at each call rather than from the client_time field, so every
        // dictionary carries its own timestamp.
        dict.Add("client_time", ObriTro.ObriTroUtilities.CurrentTimeStamp());
		dict.Add ("publisher_id", publisher_id);
		dict.Add ("account_type", account_type);

        dict.Add("client_version", client_version);    

        // session_token is added together with player_key, even when it is null.
        if (player_key != null) {
			dict.Add ("player_key", player_key);
            dict.Add("session_token", session_token);
        }

		if (server_identifier != null)
			dict.Add ("server_identifier", server_identifier);

		return dict;
	}

	/// <summary>
	/// Copies only device token, type, publisher and client version; language, account type, player
	/// key, session token and server identifier keep their own values.
	/// </summary>
	public void SetClientValues(GB_DEFAULT gbDefault)
	{
		device_token = gbDefault.device_token;
		device_type = gbDefault.device_type; 
		publisher_id = gbDefault.publisher_id;
        client_version = gbDefault.client_version;
    }
}
