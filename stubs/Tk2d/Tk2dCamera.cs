/*
 * Stand-in for 2D Toolkit's camera (tk2dCamera, tk2dCameraSettings): it holds its native resolution and
 * orthographic settings and reports the screen's resolution as its target; the scene's tk2dCamera is
 * tk2dCamera.Instance.
 */
using System;
using UnityEngine;

[Serializable]
public class tk2dCameraSettings
{
	public float orthographicSize = 1f;
}

public class tk2dCamera : MonoBehaviour
{
	static tk2dCamera instance;

	public int nativeResolutionWidth = 960;
	tk2dCameraSettings cameraSettings = new tk2dCameraSettings();

	/// <summary>The scene's tk2dCamera, or null when it has none.</summary>
	public static tk2dCamera Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<tk2dCamera>();
			}
			return instance;
		}
	}

	public tk2dCameraSettings CameraSettings
	{
		get { return cameraSettings; }
	}

	/// <summary>The resolution rendered to: the screen's.</summary>
	public Vector2 TargetResolution
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}
}
