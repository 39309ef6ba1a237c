/*
 * Runs a map of toggle buttons, each paired by index with an action button that pops in with a
 * scale tween. On Start every action button is hidden and the first one is shown. Clicking map
 * button i hides all action buttons and shows button i again unless it was already visible, so a
 * second click closes it. MapButtons and ActionButtons must be index-aligned.
 */
using UnityEngine;
using Holoville.HOTween;

public class MapManager : MonoBehaviour {
    public MapButton[] ActionButtons;
    public MapButton[] MapButtons;

    public SlotMachineView[] SlotMachines;
    
	// Use this for initialization
	void Start () {
	    for(int i = 0; i < ActionButtons.Length; i ++)
	    {
	        MapButton mButton = ActionButtons[i];
	        int index = i;      
          
            mButton.Clicked += (object s, System.EventArgs e) => {
                if(SlotMachines.Length > index)
                {
                }
       
             };
        }
         
         HideAllButtons();
	     ShowButton(0);
	     for(int i = 0; i < MapButtons.Length; i ++)
	     {
	        MapButton m = MapButtons[i];
	        // index is copied on each pass so each lambda keeps its own value instead of sharing
	        // the loop variable.
	        int index = i;
           
           m.Clicked += (object s, System.EventArgs e) => {
                
                bool toggle = ActionButtons[index].gameObject.activeSelf;
                HideAllButtons();
                
                if(!toggle)
                {
                    ShowButton(index);
                }
                
                else
                {
                    ActionButtons[index].gameObject.SetActive(!toggle);
                }
                
            };
        }	                    
	}
	
	void HideAllButtons()
	{
	    for(int i = 0; i < ActionButtons.Length; i ++)
	    {
	        MapButton mButton = ActionButtons[i];
	        mButton.gameObject.SetActive(false);
        }
    }
	
	void ShowButton(int index)
	{
	    ActionButtons[index].gameObject.SetActive(true);
	    // Starting at 0.3 and easing to 1 with EaseOutBack gives a pop that overshoots slightly
	    // before it settles, over 0.5 seconds.
	    ActionButtons[index].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
	    
	    HOTween.To(ActionButtons[index].transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f)).Ease(EaseType.EaseOutBack));
    }
	
	
	// Update is called once per frame
	void Update () {
	   
	}
}
