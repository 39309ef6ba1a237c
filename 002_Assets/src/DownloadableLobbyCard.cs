/*
 * Lobby card that shows download progress for a machine in one of two ways. AwaitDownload polls
 * AssetBundleManager by MachineName. ShowDownloadProgress instead hands over a loader, and Update
 * copies its request progress into the bar until EndDownloadProgress clears it. LaunchMachine is a
 * hook for subclasses.
 */
using UnityEngine;
using System.Collections;

public class DownloadableLobbyCard : MonoBehaviour {

	public string MachineName;

	public tk2dUIProgressBar DownloadProgressBar;
    protected AssetBundleLoader loader;
	
	public void ClearDownloadBar()
	{
		DownloadProgressBar.gameObject.SetActive(false);
	}
	
	public IEnumerator AwaitDownload()
	{
		DownloadProgressBar.gameObject.SetActive(true);
		
		// Polls every 0.1 s; LaunchMachine runs after the loop whether the machine loaded or
		// PromotedDownloadFailure ended it.
		while (!AssetBundleManager.Instance.IsMachineLoaded(MachineName))
		{
			DownloadProgressBar.Value = AssetBundleManager.Instance.GetProgress(MachineName);
			yield return new WaitForSeconds(0.1f);
			if (AssetBundleManager.Instance.PromotedDownloadFailure)
			{
				break;
			}
		}
		
		LaunchMachine();
	}

	public virtual void LaunchMachine()
	{
	}

    public void ShowDownloadProgress(AssetBundleLoader loader)
    {
        DownloadProgressBar.gameObject.SetActive(true);
        this.loader = loader;
    }

    public void EndDownloadProgress()
    {
        DownloadProgressBar.gameObject.SetActive(false);
        loader = null;
    }

    public bool IsRemoteDownloading()
    {
        return (loader != null);
    }

	// Update is called once per frame
	void Update () 
	{
		if (loader == null || loader.m_WWW == null)
        {
            return;
        }

        if (DownloadProgressBar == null)
        {
            return;
        }
        
        float progress = loader.m_WWW.progress;

        DownloadProgressBar.Value = progress;
	}
}
