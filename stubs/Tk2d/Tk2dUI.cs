/*
 * Stand-in for 2D Toolkit's UI components: tk2dUIItem (a clickable item), tk2dUIToggleButton,
 * tk2dUIProgressBar, tk2dUIScrollableArea and tk2dUIManager. There is no touch input: a program or a test
 * clicks an item with SimulateClick. The others hold what the scripts set and read.
 */
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action<tk2dUIItem> OnClickUIItem;

	/// <summary>Removes every handler of every event.</summary>
	public void ClearEvents()
	{
		OnDown = null;
		OnUp = null;
		OnClick = null;
		OnClickUIItem = null;
	}

	/// <summary>Clicks the item as a touch would: press, release, then the click events.</summary>
	public void SimulateClick()
	{
		if (OnDown != null) { OnDown(); }
		if (OnUp != null) { OnUp(); }
		if (OnClick != null) { OnClick(); }
		if (OnClickUIItem != null) { OnClickUIItem(this); }
	}
}

/// <summary>A toggle: a click on the tk2dUIItem of its GameObject flips IsOn and raises OnToggle.</summary>
public class tk2dUIToggleButton : MonoBehaviour
{
	bool isOn;
	tk2dUIItem item;

	public event Action<tk2dUIToggleButton> OnToggle;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn != value)
			{
				isOn = value;
				if (OnToggle != null) { OnToggle(this); }
			}
		}
	}

	void OnEnable()
	{
		item = GetComponent<tk2dUIItem>();
		if (item != null)
		{
			item.OnClick += Toggle;
		}
	}

	void OnDisable()
	{
		if (item != null)
		{
			item.OnClick -= Toggle;
		}
	}

	void Toggle()
	{
		IsOn = !IsOn;
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float value;

	/// <summary>Progress from 0 to 1.</summary>
	public float Value
	{
		get { return value; }
		set { this.value = value; }
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	float contentLength;
	float pageSize;
	float value;

	/// <summary>Length of the content along the scroll direction.</summary>
	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = value; }
	}

	/// <summary>Length of one page of content.</summary>
	public float PageSize
	{
		get { return pageSize; }
		set { pageSize = value; }
	}

	/// <summary>Scroll position from 0 (start) to 1 (end); values outside are clamped.</summary>
	public float Value
	{
		get { return value; }
		set
		{
			this.value = Math.Min(1f, Math.Max(0f, value));
			if (OnPageLanded != null && pageSize > 0f)
			{
				OnPageLanded((int)Math.Round(this.value * Math.Max(0f, contentLength - pageSize) / pageSize));
			}
		}
	}

	/// <summary>Raised with the index of the page that a set Value lands on.</summary>
	public event Action<int> OnPageLanded;

	public void SetScrollPercentWithoutEvent(float percent)
	{
		value = Math.Min(1f, Math.Max(0f, percent));
	}

	/// <summary>
	/// The span of the content container's children: between the highest and lowest child, or between the
	/// leftmost and rightmost when they all sit on one row.
	/// </summary>
	public float MeasureContentLength()
	{
		if (contentContainer == null)
		{
			return 0f;
		}
		Transform content = contentContainer.transform;
		if (content.childCount == 0)
		{
			return 0f;
		}
		float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
		for (int i = 0; i < content.childCount; i++)
		{
			Vector3 p = content.GetChild(i).localPosition;
			minX = Math.Min(minX, p.x);
			maxX = Math.Max(maxX, p.x);
			minY = Math.Min(minY, p.y);
			maxY = Math.Max(maxY, p.y);
		}
		return maxY > minY ? maxY - minY : maxX - minX;
	}
}

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;

	/// <summary>The scene's UI manager; one is made when the scene has none.</summary>
	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<tk2dUIManager>();
			}
			if (instance == null)
			{
				instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			}
			return instance;
		}
	}

	/// <summary>The camera whose view the UI items are touched through.</summary>
	public Camera UICamera;
}
