/*
 * Resizes sliced sprites to span the gap between an anchor and a target transform, and centers
 * other objects horizontally between them. It also runs in edit mode and notifies OnExpanded after
 * each resize. Work is redone only when the target's position changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExpandToArea : MonoBehaviour
{	
	public Entry[] SlicesToExpand;
	
	public System.Action OnExpanded {get;set;}
	
	public Transform AnchorPosition;
	public Transform TargetPosition;
	public Transform[] ObjectsToCenter;
	
	public bool ExpandX;
	public bool ExpandY;

	private Vector3 CurrentPosition {get;set;}
	
	private float PixelsPerUnit
	{
		get 
		{
			tk2dCamera cam = Camera.main.GetComponent<tk2dCamera>();
			return cam.TargetResolution.y/cam.CameraSettings.orthographicSize;
		}
	}
	// Use this for initialization
	void Start ()
	{
		
	}
	
	void LateUpdate ()
	{
		if(TargetPosition == null)
		{
			return;
		}
		// Only the target's position is cached, so moving the anchor alone does not trigger a
		// resize.
		if(CurrentPosition == TargetPosition.position)
		{
			return;
		}
		
		Vector3 delta = TargetPosition.position-AnchorPosition.position;
		Vector2 absDelta = new Vector2(Mathf.Abs(delta.x), Mathf.Abs(delta.y));
		
		float pixelsPerUnit = 36f;
		
		for(int i = 0; i < SlicesToExpand.Length; i++)
		{
			tk2dSlicedSprite slice = SlicesToExpand[i].Slice;
			if(slice == null)
			{
				continue;
			}
			Vector2 newSize = slice.dimensions;
			if(ExpandX)
			{
				// Example: target 2 units right of the anchor, slice scale 1 and inset 4 pixels
				// give 2*36/1 - 4*2 = 64 pixels. The inset is removed from both sides.
				newSize.x = absDelta.x*pixelsPerUnit*(1/slice.scale.x);
				newSize.x -= SlicesToExpand[i].InsetPixels.x*2;	
			}
			
			if(ExpandY)
			{
				newSize.y = absDelta.y*pixelsPerUnit*(1/slice.scale.y);
				newSize.y -= SlicesToExpand[i].InsetPixels.y*2;	
			}
			
			slice.dimensions = newSize;
		}		
		
		for(int i = 0; i < ObjectsToCenter.Length; i++)
		{
			Vector3 newPosition = ObjectsToCenter[i].transform.position;
			if(ExpandX)
			{
				// Only x is centered; y and z keep their current values.
				newPosition.x = AnchorPosition.position.x+delta.x/2;
			}
			ObjectsToCenter[i].transform.position = newPosition;
		}		
		
		if(OnExpanded != null) { OnExpanded(); }
		
		CurrentPosition = TargetPosition.position;
	}
	
	[System.Serializable]
	public class Entry
	{
		public tk2dSlicedSprite Slice;
		public Vector2 InsetPixels;
	}
}
