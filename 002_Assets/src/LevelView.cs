/*
 * Shows the user's level number and fills a bar in proportion to the level's Percent value. It
 * redraws when ListenForChanges is called and whenever a sibling ExpandToArea resizes, so the fill
 * follows the new background width.
 */
using UnityEngine;
using Engine;

public class LevelView : MonoBehaviour 
{
	public tk2dTextMesh LevelText;
	
	public tk2dSlicedSprite FillSlice;
	public tk2dSlicedSprite BackgroundSlice;
	
	private float BarWidth {get;set;}
	private Engine.User User {get;set;}
	// Use this for initialization
	void Start () 
	{	
		ExpandToArea expandToArea = GetComponent<ExpandToArea>();
		if(expandToArea != null)
		{
			expandToArea.OnExpanded += delegate() 
			{
				if(User != null)
				{
					OnExpChanged(User.Exp);
				}
			};
		}
	}
	
	public void ListenForChanges(Engine.User user)
	{
		User = user;
		OnExpChanged(user.Exp);
	}
	
	private void OnExpChanged(double exp)
	{
		LevelWithPercentage levelWithPercentage = Engine.GameConfig.Instance.CalculateLevelForExp(exp);
		if(LevelText != null)
		{
			LevelText.text = string.Format("Level {0}", levelWithPercentage.Level.LevelNum);
		}
		if(FillSlice != null)
		{
			// Example: a background 200 wide and Percent 0.25 give a fill 50 wide. The fill's
			// height is kept.
			FillSlice.dimensions = new Vector2(GetBarWidth()*levelWithPercentage.Percent, FillSlice.dimensions.y);
			
		}
	}
	
	private float GetBarWidth()
	{
		if(BackgroundSlice != null)
		{
			// The last known width is cached, so a missing background returns the previous value,
			// or 0 if none was ever read.
			BarWidth = BackgroundSlice.dimensions.x;
		}
		return BarWidth;
	}
}
