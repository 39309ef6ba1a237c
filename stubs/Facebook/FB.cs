/*
 * Stand-in for the Facebook SDK's static entry point (FB, FB.Canvas, FB.AppEvents) and its result
 * and callback types. There is no Facebook here: Init reports the SDK initialised, nobody is ever
 * logged in, and every request (API, Login, AppRequest, Canvas.Pay) calls back at once with an
 * FBResult whose Error says so and whose Text is empty.
 */
using System;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isUnityShown);

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }

	public string Error { get; private set; }
}

public static class FB
{
	private const string NoFacebook = "There is no Facebook here";

	private static bool isInitialized;

	public static bool IsInitialized
	{
		get { return isInitialized; }
	}

	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static string UserId
	{
		get { return ""; }
	}

	public static string AccessToken
	{
		get { return ""; }
	}

	public static DateTime AccessTokenExpiresAt
	{
		get { return DateTime.MinValue; }
	}

	public static void Init(
		InitDelegate onInitComplete,
		string appId = null,
		bool cookie = true,
		bool logging = true,
		bool status = true,
		bool xfbml = false,
		bool frictionlessRequests = false,
		HideUnityDelegate onHideUnity = null,
		string authResponse = null)
	{
		isInitialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	public static void ActivateApp()
	{
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Fail(callback);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Fail(callback);
	}

	public static void AppRequest(
		string message,
		OGActionType actionType,
		string objectId,
		string[] to,
		string data = "",
		string title = "",
		FacebookDelegate callback = null)
	{
		Fail(callback);
	}

	private static void Fail(FacebookDelegate callback)
	{
		Debug.Log("Facebook: " + NoFacebook);
		if (callback != null)
		{
			callback(new FBResult("", NoFacebook));
		}
	}

	public static class Canvas
	{
		public static void Pay(
			string product,
			string action = "purchaseitem",
			int quantity = 1,
			int? quantityMin = null,
			int? quantityMax = null,
			string requestId = null,
			string pricepointId = null,
			string testCurrency = null,
			FacebookDelegate callback = null)
		{
			Fail(callback);
		}
	}

	public static class AppEvents
	{
		public static void LogPurchase(float logPurchase, string currency = "USD", Dictionary<string, object> parameters = null)
		{
		}
	}

	/// <summary>
	/// Base of the component that hands the SDK its platform implementation (the project's
	/// WebGLFacebookLoader supplies the WebGL one).
	/// </summary>
	public abstract class InternalWebGLFacebookLoader : MonoBehaviour
	{
		protected abstract IFacebook fb { get; }
	}
}
