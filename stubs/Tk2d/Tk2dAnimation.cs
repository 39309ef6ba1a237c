/*
 * Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimation, a library of clips;
 * tk2dSpriteAnimationClip; tk2dSpriteAnimator, which plays them). No frames are shown: a played clip ends on
 * the next frame's Update, which raises AnimationCompleted.
 */
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationClip
{
	public string name;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	/// <summary>The clip with this name, or null.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		foreach (tk2dSpriteAnimationClip clip in clips)
		{
			if (clip != null && clip.name == name)
			{
				return clip;
			}
		}
		return null;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	tk2dSpriteAnimation library;
	tk2dSpriteAnimationClip playing;

	/// <summary>Called with the animator and the clip when a clip ends.</summary>
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	public tk2dSpriteAnimation Library
	{
		get { return library; }
		set { library = value; }
	}

	/// <summary>Plays the library's clip of this name; a name the library lacks plays nothing.</summary>
	public void Play(string name)
	{
		Play(library == null ? null : library.GetClipByName(name), 0f, 0f);
	}

	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		playing = clip;
	}

	public void Stop()
	{
		playing = null;
	}

	void Update()
	{
		if (playing == null)
		{
			return;
		}
		tk2dSpriteAnimationClip clip = playing;
		playing = null;
		if (AnimationCompleted != null)
		{
			AnimationCompleted(this, clip);
		}
	}
}
