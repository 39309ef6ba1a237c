/*
 * Animates a number shown in a text mesh. Tween drives the Value property with HOTween, and each
 * set rewrites the text through the stored format.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Core;

public class NumberTweenScript : MonoBehaviour {
	private string TextFormat {get;set;}
	
	public tk2dTextMesh TextMesh {get;set;}
	
	private double internalValue;
	
	public double Value 
	{
		get
		{
			return internalValue;
		}
		set
		{
			internalValue = value;
			if(TextMesh != null && TextFormat != null)
			{
				TextMesh.text = string.Format(TextFormat, Util.CreditFormat(internalValue, false, false, Util.DecimalFormat.NoDecimals));
			}
		}
	}
	
	void Start()
	{
		Init();
	}
	
	private void Init()
	{
		if(TextMesh != null)
		{
			return;
		}
		TextMesh = GetComponent<tk2dTextMesh>();
		if(TextMesh == null)
		{
			// Disabled when there is no text mesh to write to. Value still stores numbers.
			enabled = false;
		}
		else if(!enabled)
		{
			enabled = true;
		}
	}
	
	public Tweener Tween(double from, double to, float duration, string format = null, float delay = 0, TweenDelegate.TweenCallback callback = null)
	{
		Init();
		if(format == null)
		{
			format = "{0}";
		}
		TextFormat = format;
		// HOTween finds the property by the name "Value", so renaming that property breaks the
		// tween.
		TweenParms parms = new TweenParms().Prop("Value", new PlugDouble(to)).Ease(EaseType.Linear);
		if(delay != 0)
		{
			parms.Delay(delay);
		}
		if(callback != null)
		{
			parms.OnComplete(callback);
		}
		// Set before the tween starts, so the text shows the start number at once.
		Value = from;
		return HOTween.To(this, duration, parms);
	}
}
