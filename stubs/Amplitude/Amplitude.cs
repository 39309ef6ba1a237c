/*
 * Stand-in for the Amplitude analytics client, base class of the project's AmplitudeWeb. There is no
 * analytics service here: calls are recorded nowhere, and with logging on each one is written
 * through Debug.Log. The device id is made once per client.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Amplitude
{
	public bool logging;

	private string deviceId;

	protected void Log(string message)
	{
		if (logging)
		{
			Debug.Log(message);
		}
	}

	public virtual void init(string apiKey)
	{
		Log("Amplitude init");
	}

	public virtual void init(string apiKey, string userId)
	{
		Log("Amplitude init for user " + userId);
	}

	public virtual void logEvent(string evt)
	{
		Log("Amplitude event " + evt);
	}

	public virtual void logEvent(string evt, IDictionary<string, object> properties)
	{
		Log("Amplitude event " + evt);
	}

	public virtual void setUserId(string userId)
	{
		Log("Amplitude user " + userId);
	}

	public virtual void setUserProperties(IDictionary<string, object> properties)
	{
		Log("Amplitude user properties");
	}

	public virtual void logRevenue(double amount)
	{
		Log("Amplitude revenue " + amount);
	}

	public virtual void logRevenue(string productId, int quantity, double price)
	{
		Log("Amplitude revenue " + productId + " x" + quantity + " at " + price);
	}

	public virtual void logRevenue(string productId, int quantity, double price, string receipt, string receiptSignature)
	{
		Log("Amplitude revenue " + productId + " x" + quantity + " at " + price);
	}

	public virtual string getDeviceId()
	{
		if (deviceId == null)
		{
			deviceId = Guid.NewGuid().ToString();
		}
		return deviceId;
	}

	public virtual void startSession()
	{
		Log("Amplitude session start");
	}

	public virtual void endSession()
	{
		Log("Amplitude session end");
	}
}
