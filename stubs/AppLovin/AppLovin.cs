/*
 * Stand-in for the AppLovin plug-in. It reports to the scene object named by SetUnityAdListener,
 * by sending it onAppLovinEventReceived with the event name, as the plug-in does. No interstitial
 * is ever preloaded: each PreloadInterstitial is answered on a later frame with "LOADFAILED".
 */
using System.Collections;
using UnityEngine;

public static class AppLovin
{
	private static string listenerName;

	public static void SetUnityAdListener(string gameObjectName)
	{
		listenerName = gameObjectName;
	}

	public static bool HasPreloadedInterstitial()
	{
		return false;
	}

	public static void PreloadInterstitial()
	{
		AppLovinEvents.SendOnNextFrame("LOADFAILED");
	}

	/// <summary>
	/// Delivers the plug-in's events on the frame loop to the listener object, found by name.
	/// </summary>
	private class AppLovinEvents : MonoBehaviour
	{
		private static AppLovinEvents instance;

		public static void SendOnNextFrame(string eventName)
		{
			if (instance == null)
			{
				GameObject host = new GameObject("AppLovinEvents");
				DontDestroyOnLoad(host);
				instance = host.AddComponent<AppLovinEvents>();
			}
			instance.StartCoroutine(Send(eventName));
		}

		private static IEnumerator Send(string eventName)
		{
			yield return null;
			if (listenerName == null)
			{
				yield break;
			}
			foreach (Transform t in Object.FindObjectsOfType<Transform>())
			{
				if (t.gameObject.name == listenerName)
				{
					t.SendMessage("onAppLovinEventReceived", eventName, SendMessageOptions.DontRequireReceiver);
					yield break;
				}
			}
		}
	}
}
