/*
 * Receives AppLovin's string events by GameObject name and turns them into C# events. Interstitial
 * load results go to the shared filled and failed events. Reward approval, reward-ad loading and
 * rewarded-ad hiding get their own extra events.
 */
using System;
using System.Linq;
using UnityEngine;

public class AppLovinStatusListener : AdStatusListener
{
	bool initialized = false;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);	
	} 
	
	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
		Init();
	}
	
	void Init()
	{
		// The listener is registered by this object's name, once, whether Init runs first from
		// Start or from Preload.
		if(!initialized)
			AppLovin.SetUnityAdListener(name);
		initialized = true;
	}
	
	public void onAppLovinEventReceived(string eventName)
	{
		Debug.Log("APP LOVIN EVENT: " + eventName);		
		// The payload is pipe-separated; for "REWARDAPPROVEDINFO|5|coins" the amount parses to 5.0
		// and the third field is read as the currency name.
		if(eventName.Contains("REWARDAPPROVEDINFO"))
		{
			char[] splitChars = new char[]{'|'};
			string[] splitUp = eventName.Split(splitChars);
			double amount = Double.Parse(splitUp[1]);
			string currencyName = splitUp[2];


            if (OnRewardApproved != null)
                OnRewardApproved(amount);
		}
		else
		{

			switch(eventName)
		   		{	
			
			case "LOADED":
			case "LOADEDINTER":
			// A displayed interstitial is also reported as filled.
			case "DISPLAYEDINTER":
				RaiseAdFilled();
				break;
			case "LOADFAILED":
				RaiseAdFillFailed();
				break;
			case "LOADEDREWARDED":
                if (OnRewardAdLoaded != null)
                    OnRewardAdLoaded();
				break;
            case "HIDDENREWARDED":
                if (OnInterHidden != null)
                    OnInterHidden();
                    break;
			default:
				break;
			}
		}
	}
	
	public override void Preload()
	{
		Init();
		// An already preloaded interstitial reports filled synchronously.
		if(AppLovin.HasPreloadedInterstitial())
		{
			RaiseAdFilled();
		}
		else
		{
			AppLovin.PreloadInterstitial();
		}
	}

	public event Action OnRewardAdLoaded;
	public event Action<double> OnRewardApproved;
    public event Action OnInterHidden;
}
