/*
 * Base dialog: Open activates it; Close deactivates it, reports to the scene UILogic's
 * DialogManager, then destroys the GameObject.
 */
using UnityEngine;
using Assets.SlotMachineLogic;

public class DialogView : MonoBehaviour 
{
	public virtual void Open()
	{
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
		UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
		uiLogic.DialogManager.OnCloseDialog(this);
		Destroy(this.gameObject);
	}
}
