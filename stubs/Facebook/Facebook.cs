/*
 * Stand-in for the Facebook SDK types in namespace Facebook that the scripts and the project's own
 * WebGL files (002_Assets/src/Facebook) build on: HttpMethod, OGActionType, the IFacebook contract,
 * the AbstractFacebook component that keeps login state and pending callbacks, FBComponentFactory,
 * and the JSDict/JSArray containers that WebGLFacebook fills and encodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		DELETE
	}

	public class OGActionType
	{
		private readonly string name;

		private OGActionType(string name)
		{
			this.name = name;
		}

		public static OGActionType Send
		{
			get { return new OGActionType("send"); }
		}

		public override string ToString()
		{
			return name;
		}
	}

	/// <summary>
	/// What a platform implementation of the SDK offers; WebGLFacebook is the project's.
	/// </summary>
	public interface IFacebook
	{
		void Init(InitDelegate onInitComplete, string appId, bool cookie, bool logging, bool status, bool xfbml,
			string channelUrl, string authResponse, bool frictionlessRequests, HideUnityDelegate hideUnityDelegate);
		void Login(string scope, FacebookDelegate callback);
		void Logout();
		void AppRequest(string message, OGActionType actionType, string objectId, string[] to, List<object> filters,
			string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback);
		void FeedRequest(string toId, string link, string linkName, string linkCaption, string linkDescription,
			string picture, string mediaSource, string actionName, string actionLink, string reference,
			Dictionary<string, string[]> properties, FacebookDelegate callback);
		void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId,
			string pricepointId, string testCurrency, FacebookDelegate callback);
		void GameGroupCreate(string name, string description, string privacy, FacebookDelegate callback);
		void GameGroupJoin(string id, FacebookDelegate callback);
		void PublishInstall(string appId, FacebookDelegate callback);
		void ActivateApp(string appId);
		void GetDeepLink(FacebookDelegate callback);
		void AppEventsLogEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters);
		void AppEventsLogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters);
		int DialogMode { get; set; }
		bool LimitEventUsage { get; set; }
	}

	/// <summary>
	/// Component base of a platform implementation. It holds the login state the implementation
	/// sets, and the callbacks waiting for an answer: auth callbacks all hear the next login
	/// answer, other callbacks are kept under the id that travels with their request.
	/// </summary>
	public abstract class AbstractFacebook : MonoBehaviour
	{
		protected bool isInitialized;
		protected bool isLoggedIn;
		protected string userId;
		protected string accessToken;
		protected DateTime accessTokenExpiresAt;
		protected bool limitEventUsage;

		private readonly List<FacebookDelegate> authDelegates = new List<FacebookDelegate>();
		private readonly Dictionary<string, FacebookDelegate> facebookDelegates = new Dictionary<string, FacebookDelegate>();
		private int nextCallbackId;

		void Awake()
		{
			OnAwake();
		}

		protected abstract void OnAwake();

		protected void AddAuthDelegate(FacebookDelegate callback)
		{
			if (callback != null)
			{
				authDelegates.Add(callback);
			}
		}

		protected void OnAuthResponse(FBResult result)
		{
			List<FacebookDelegate> waiting = new List<FacebookDelegate>(authDelegates);
			authDelegates.Clear();
			foreach (FacebookDelegate callback in waiting)
			{
				callback(result);
			}
		}

		protected string AddFacebookDelegate(FacebookDelegate callback)
		{
			nextCallbackId++;
			string id = nextCallbackId.ToString();
			facebookDelegates[id] = callback;
			return id;
		}

		protected void OnFacebookResponse(string callbackId, FBResult result)
		{
			FacebookDelegate callback;
			if (facebookDelegates.TryGetValue(callbackId, out callback))
			{
				facebookDelegates.Remove(callbackId);
				callback(result);
			}
		}

		public abstract void Init(InitDelegate onInitComplete, string appId, bool cookie, bool logging, bool status,
			bool xfbml, string channelUrl, string authResponse, bool frictionlessRequests,
			HideUnityDelegate hideUnityDelegate);
		public abstract void Login(string scope, FacebookDelegate callback);
		public abstract void Logout();
		public abstract void AppRequest(string message, OGActionType actionType, string objectId, string[] to,
			List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title,
			FacebookDelegate callback);
		public abstract void FeedRequest(string toId, string link, string linkName, string linkCaption,
			string linkDescription, string picture, string mediaSource, string actionName, string actionLink,
			string reference, Dictionary<string, string[]> properties, FacebookDelegate callback);
		public abstract void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax,
			string requestId, string pricepointId, string testCurrency, FacebookDelegate callback);
		public abstract void GameGroupCreate(string name, string description, string privacy, FacebookDelegate callback);
		public abstract void GameGroupJoin(string id, FacebookDelegate callback);
		public abstract void PublishInstall(string appId, FacebookDelegate callback);
		public abstract void ActivateApp(string appId);
		public abstract void GetDeepLink(FacebookDelegate callback);
		public abstract void AppEventsLogEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters);
		public abstract void AppEventsLogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters);
		public abstract int DialogMode { get; set; }
		public abstract bool LimitEventUsage { get; set; }
	}

	/// <summary>
	/// Gives the SDK's components a home: one kept-alive GameObject that receives each component
	/// type once.
	/// </summary>
	public class FBComponentFactory
	{
		private static GameObject facebookGameObject;

		public static T GetComponent<T>() where T : MonoBehaviour
		{
			if (facebookGameObject == null)
			{
				facebookGameObject = new GameObject("FacebookSDK");
				UnityEngine.Object.DontDestroyOnLoad(facebookGameObject);
			}
			T component = facebookGameObject.GetComponent<T>();
			if (component == null)
			{
				component = facebookGameObject.AddComponent<T>();
			}
			return component;
		}
	}

	/// <summary>
	/// Request data as a JSON object: stringify gives the JSON text, encode copies it into
	/// unmanaged memory for the page script.
	/// </summary>
	public class JSDict : Dictionary<string, object>
	{
		public string stringify()
		{
			return JSUtils.stringify(this);
		}

		public IntPtr encode()
		{
			return JSUtils.encodeString(stringify());
		}
	}

	/// <summary>
	/// Request data as a JSON array; setting an index past the end grows it, leaving nulls between.
	/// </summary>
	public class JSArray : List<object>
	{
		public new object this[int index]
		{
			get { return base[index]; }
			set
			{
				while (Count <= index)
				{
					Add(null);
				}
				base[index] = value;
			}
		}
	}
}
