/*
 * Builds analytics event records and posts them to the hosted HTTP endpoint as a form holding the
 * API key and the JSON-encoded event, while tracking requests still in flight. generateApiData
 * assembles one event from the device id, game version, stored user id, browser name and version,
 * and user properties; apiCall serializes such a dictionary and posts it. The public overrides
 * pass each call unchanged to the Amplitude base class. One shared object is reached through
 * Instance, and setBrowserInfo must run before an event is built for its browser fields to appear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AmplitudeNS.MiniJSON;

/**
 * Amplitude integration for C#. Do logging through your scripts.
 *
 * Quick start:
 * AmplitudeWeb.Instance.init("YOUR_API_KEY", "userId");
 * AmplitudeWeb.Instance.logEvent("EVENT_IDENTIFIER");
 * 
 * For more information on the Amplitude HTTP API visit https://amplitude.zendesk.com/hc/en-us/articles/204771828
 */
public class AmplitudeWeb : Amplitude
{
	/// <summary>
	/// Created on the first read of Instance and reused afterwards.
	/// </summary>
	protected static AmplitudeWeb instance;
	
	protected string apiKey;
	protected string userId;

	protected string browserName;
	protected string browserVersion;
	
	/// <summary>
	/// While non-null, attached under user_properties to every event that generateApiData builds.
	/// </summary>
	protected IDictionary<string, object> userProperties; // user properties
	
	/// <summary>
	/// Requests from apiCall that were still unfinished at the last check; each later call disposes
	/// the finished ones and drops them.
	/// </summary>
	protected List<WWW> requests;

	/**
	 * Constructor of the class.
	 */
	public AmplitudeWeb ()
	{
		this.requests = new List<WWW>();
	}

	/**
	 * Singleton instance.
	 */
	public static AmplitudeWeb Instance
	{
		get {
			if ( instance == null ) instance = new AmplitudeWeb();
			return instance;
		}
	}
	
	/**
	 * Calls the HTTPAPI endpoint with a JSON data object.
	 */
	protected WWW apiCall( IDictionary<string, object> data )
	{
		// A null argument is serialized as an empty JSON object.
		string json = Json.Serialize(data ?? new Dictionary<string, object>());
		Log(string.Format("AmplitudeWeb apiCall with data {0}", json));

		WWWForm form = new WWWForm();
		form.AddField("api_key", this.apiKey);
		form.AddField("event", json);
		
		WWW w = new WWW("https://api.amplitude.com/httpapi", form);
		
		// Rebuilds the pending list. For example, with three tracked requests of which two are
		// done, those two are disposed and the list becomes the unfinished one plus the new
		// request.
		List<WWW> queue = new List<WWW>();
		foreach (var www in requests)
		{
			if (!www.isDone) {
				queue.Add(www);
			}
			else
			{
				www.Dispose();
			}
		}
		if (!w.isDone) {
			queue.Add(w);
		}
		else
		{
			// A request that is already done at this point is disposed before it is returned, so
			// the caller gets a disposed object.
			w.Dispose();
		}

		requests = queue;

		Debug.Log("AmplitudeWeb pending WWW count: " + requests.Count);
		return w;
	}

	protected IDictionary<string, object> generateApiData(string eventType, IDictionary<string, object> eventProperties)
	{
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"device_id", getDeviceId()},
			{"event_type", eventType},
			{"app_version", PlatformConstants.STATS_GAME_VERSION},
			{"platform", "Web"}
		};

		// Optional fields are added only when set, so null or empty values are left out instead of
		// being sent blank.
		if (!string.IsNullOrEmpty(userId)) data["user_id"] = userId;
		if (!string.IsNullOrEmpty(browserName)) data["os_name"] = browserName;
		if (!string.IsNullOrEmpty(browserVersion)) data["os_version"] = browserVersion;
		if (userProperties != null) data["user_properties"] = userProperties; // for update data on users only
		
		if (eventProperties != null) data["event_properties"] = eventProperties;
		
		return data;
	}
	
	/**
	 * Initialize.
	 */
	public override void init( string newApiKey )
	{
		base.init(newApiKey);
	}
	
	/**
	 * Initialize.
	 */
	public override void init( string newApiKey, string newUserId )
	{
		base.init(newApiKey, newUserId);
	}
	/**
	 * Log an event.
	 */
	public override void logEvent( string evt )
	{
		base.logEvent(evt);
	}
	
	/**
	 * Log an event.
	 */
	public override void logEvent( string evt, IDictionary<string, object> properties )
	{
		base.logEvent(evt, properties);
	}
	
	/**
	 * Set the user identifier post init.
	 */
	public override void setUserId( string newUserId)
	{
		base.setUserId(newUserId);
	}
	
	/**
	 * Set current user properties.
	 */
	public override void setUserProperties( IDictionary<string, object> properties )
	{
		base.setUserProperties(properties);
	}
	
	/**
	 * Log revenue with amount. This will use the Purchase API on HTTP.
	 */
	public override void logRevenue( double amount )
	{
		base.logRevenue(amount);
	}
	
	/**
	 * Log revenue with revenue details and optional receipt verifcation.
	 */
	public override void logRevenue( string purchaseIdentifier, int quantity, double price )
	{
		base.logRevenue(purchaseIdentifier, quantity, price);
	}
	
	/**
	 * Log revenue with revenue details and optional receipt verifcation.
	 */
	public override void logRevenue( string purchaseIdentifier, int quantity, double price, string receipt, string receiptSignature )
	{
		base.logRevenue(purchaseIdentifier, quantity, price, receipt, receiptSignature);
	}
	
	public override string getDeviceId()
	{
		return base.getDeviceId();
	}
	
	/**
	 * Manually begin a session, rarely needed.
	 */
	public override void startSession()
	{
		base.startSession();
	}
	
	/**
	 * Manually end a session, rarely needed.
	 */
	public override void endSession()
	{
		base.endSession();
	}

	/// <summary>
	/// Stored for generateApiData, which sends them as os_name and os_version.
	/// </summary>
	public void setBrowserInfo(string name, string version)
	{
		this.browserName = name;
		this.browserVersion = version;
	}
}
