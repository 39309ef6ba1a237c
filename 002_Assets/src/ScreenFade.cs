/*
 * Shows a full-screen colour overlay through a GUITexture that appears after startTimeSeconds,
 * drifts from fromColor toward toColor, and is hidden at startTimeSeconds plus durationSeconds.
 * Start schedules both steps with Invoke, and Update blends only while IsFading is set between
 * them.
 */
using System;
using UnityEngine;

public class ScreenFade : MonoBehaviour
{
	public float startTimeSeconds;
	public float durationSeconds;
	private GameObject FadeObject;
	public Color fromColor;
	public Color toColor;
	private bool IsFading;
	private GUITexture fadeTexture;

	private void Start()
	{
		// Check for a GUITexture component.  If there isn't one, add one
		if(this.GetComponent<GUITexture>() == null)
		{
			// A white 1x1 texture lets the GUITexture colour alone decide the overlay's colour.
			this.FadeObject = new GameObject("ScreenFade");
			var tempGUI = this.FadeObject.AddComponent<GUITexture>();
			var overlayTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			overlayTexture.SetPixel(0, 0, Color.white);
			overlayTexture.Apply();
			tempGUI.texture = overlayTexture;
			this.fadeTexture = tempGUI;
		}
		else
		{
			this.fadeTexture = this.GetComponent<GUITexture>();
		}
		this.fadeTexture.enabled = false;
		// The names passed to Invoke must match the private methods below.
		this.Invoke("BeginFade", this.startTimeSeconds);
		this.Invoke("EndFade", this.startTimeSeconds + this.durationSeconds);
	}

	private void Update()
	{
		if(!this.IsFading)
		{
			return;
		}
		// Each frame moves the colour a fraction of the remaining way toward toColor, so it
		// approaches it rather than reaching it at a set time.
		this.fadeTexture.color = Color.Lerp(this.fadeTexture.color, this.toColor, Time.deltaTime / this.durationSeconds);
	}

	private void BeginFade()
	{
		this.IsFading = true;
		var pixelInset = this.fadeTexture.pixelInset;
		pixelInset.x = Screen.width / 2;
		pixelInset.y = Screen.height / 2;
		this.fadeTexture.pixelInset = pixelInset;
		this.fadeTexture.color = this.fromColor;
		this.fadeTexture.enabled = true;
	}

	private void EndFade()
	{
		this.IsFading = false;
		this.fadeTexture.color = Color.clear;
		this.fadeTexture.enabled = false;
		if(this.FadeObject != null)
		{
			// Only the object created in Start is destroyed; a GUITexture already on this object
			// is just hidden.
			UnityEngine.Object.Destroy(this.FadeObject);
		}
	}
}
