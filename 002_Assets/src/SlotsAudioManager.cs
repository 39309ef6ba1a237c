/*
 * Singleton that plays sound effects and loops while the user's mute setting is off. Plain
 * one-shots share one AudioSource. Clips with an offset or a set length, and all loops, get their
 * own GameObject, which is tracked in playingSources and destroyed by LoopEnd or KillAudioSource.
 * Clips come from the latest loaded bundle first, then from Resources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlotsAudioManager : MonoBehaviour {
	private static SlotsAudioManager instance;
    private AudioSource oneShotSource;
	private List<AudioSource> playingSources;

	public static SlotsAudioManager Instance {
		get { 
			if(instance == null)
			{
				// If the scene has no manager, one is created; the new component's Awake then
				// registers it and keeps it across scene loads.
				instance = FindObjectOfType(typeof(SlotsAudioManager)) as SlotsAudioManager;
				if(instance == null)
				{
					instance = new GameObject("SlotsAudioManager").AddComponent<SlotsAudioManager>();
				}
			}
			return instance; 
		}
	}

	void Awake ()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (instance != this)
		{
			// A second manager destroys itself, so the first one keeps its sources.
			Destroy(gameObject);
			return;
		}
		Setup();
	}
	
	void Setup ()
	{
		playingSources = new List<AudioSource>();
        if (oneShotSource == null) {
            oneShotSource = gameObject.GetComponent<AudioSource>();
        }
        if (oneShotSource == null) {
            oneShotSource = gameObject.AddComponent<AudioSource>();
            oneShotSource.playOnAwake = false;
        }
        // Unity throws if this tag is not defined in the project.
        oneShotSource.tag = "SoundSource";
	}
	
    public float Play (AudioClip clip, float vol = 1.0f, float offset = 0.0f, float length=-1) {
		if(clip == null)
		{
			Debug.Log("SOUND NOT FOUND");
			return 0;
		}
        if (!UserManager.Instance.User.MuteSound) {
            // Only offset 0 with length exactly -1 uses the shared one-shot source. Example: a 3 s
            // clip with offset 1 and length -1 plays on its own source, ends after 2 s and returns
            // 2. With length 5 it still returns 2.
            if(offset == 0.0f && length == -1.0f){
				oneShotSource.PlayOneShot(clip, vol);
				return clip.length;
			}else{
				AudioSource src = BuildNewAudioSource();
				playingSources.Add (src);
				src.clip = clip;
				src.volume = vol;
				src.time = offset;
				src.Play();
				StartCoroutine(LoopEnd(src, length < 0f ? clip.length - offset : length, vol));
				return clip.length-offset;
			}
        }
        return 0;
	}
	
	public float PlayFromSet(List<AudioClip> soundFiles, float vol=1.0f, float offset=0.0f)
	{
		if(soundFiles.Count > 0){
			// The int overload of Random.Range excludes the maximum, so every index can be picked.
			int rand = Random.Range(0, soundFiles.Count);
			return SlotsAudioManager.Instance.Play(soundFiles[rand], vol, offset, -1f);
		}
		return 0;
	}

    public float PlayFromSet(List<string> soundNames, float vol = 1.0f, float offset = 0.0f)
    {
		
		if(soundNames.Count == 0)
		{
			return 0;
		}
		string selectedSoundName = soundNames[Random.Range(0, soundNames.Count)];
		// A missing resource yields null, which Play logs and answers with 0.
		return SlotsAudioManager.Instance.Play(Resources.Load("Audio/" + selectedSoundName) as AudioClip, vol, offset, -1f);
    }

    public void Stop() {
        // Only the shared one-shot source stops; dedicated and looping sources keep playing.
        oneShotSource.Stop();
    }
	
	public AudioSource Loop (string sound, string machineName, float vol=1.0f, float startOffset=0, float totalLength=5, AudioClip endingClip=null) {
		return Loop ( GetSound(sound, machineName), vol, startOffset, totalLength, endingClip);
	}
	
	
	public AudioSource Loop (AudioClip clip, float vol=1.0f, float startOffset=0, float totalLength=5, AudioClip endingClip=null) {
		if(!UserManager.Instance.User.MuteSound)
		{
			AudioSource src = BuildNewAudioSource();
			playingSources.Add (src);
			src.clip = clip;
			src.loop = true;
			src.volume = vol;
			src.time = startOffset;
			src.Play();
			if(endingClip != null){
				StartCoroutine(LoopEnd(src, totalLength, vol, endingClip));
			}
			
			// Returns null when muted, so callers must check for null. Without an endingClip, the
			// loop runs until the caller stops it.
			return src;
		}
		
		return null;
	}
	
	public IEnumerator LoopEnd(AudioSource src, float totalLength, float vol=1, AudioClip endingClip=null)
	{
		if(!UserManager.Instance.User.MuteSound)
		{
			// With totalLength 5, the ending clip starts at 4.5 s and the looping source is
			// destroyed at 5 s.
			yield return new WaitForSeconds(totalLength-0.5f);
			if(endingClip != null)
			{
				Play(endingClip, vol, 0.0f, -1);
			}
			
			yield return new WaitForSeconds(0.5f);
			KillAudioSource(src);
		}
	}
	
	private AudioSource BuildNewAudioSource() {
		GameObject go = new GameObject("LoopingAudioSource");
		return go.AddComponent<AudioSource>().GetComponent<AudioSource>();
	}
	
	private void KillAudioSource(AudioSource src)
	{
		if(src != null)
		{
			if( playingSources != null && playingSources.Contains(src) )
			{
				playingSources.Remove(src);
			}
			src.Stop();
			Destroy(src.gameObject);
		}
	}
	
    public float PlaySound(string sound, string machineName, float vol = 1.0f, float startOffset = 0f)
    {
		
		AudioClip resourceSound = GetSound(sound, machineName);
		
		if(resourceSound == null)
		{
			return 0.0f;
		}
		return Instance.Play(resourceSound, vol, startOffset);
    }

  	public AudioClip GetSound(string sound, string machineName)
	{
    	// Example: sound "Win" with machineName "Reel" tries the bundle, then Resources
    	// "ReelAudio/Win", then "Audio/Win".
    	if(SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(sound)) {
			return SlotLoader.LatestLoader.Bundle.LoadAsset(sound) as AudioClip;
    	}
		AudioClip resourceSound = Resources.Load(machineName+"Audio/"+sound) as AudioClip;
		if(resourceSound == null)
		{
			resourceSound = Resources.Load("Audio/"+sound) as AudioClip;
		}
		
		if(resourceSound == null)
		{
			return null;
		}
		return resourceSound;
	}
}
