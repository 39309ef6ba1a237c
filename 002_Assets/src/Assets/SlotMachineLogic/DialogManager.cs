/*
 * Loads dialog prefabs from Resources, parents them under the UI's dialog layer and opens them
 * either at once (skipQueue) or through a first-in-first-out queue. CurrentDialogs holds every
 * open dialog: opening one shows the modal background, and it hides once the list empties. A
 * queued dialog opens at once only when nothing is open. Otherwise it waits until some dialog
 * closes, and DialogView.Close reports that through OnCloseDialog, which pops the next one even if
 * skipQueue dialogs remain open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Assets.SlotMachineLogic
{
	public class DialogManager
	{
		private UILogic UI;

		private Queue<DialogView> DialogQueue { get; set; }
		private List<DialogView> CurrentDialogs { get; set; }

		public DialogManager(UILogic ui)
		{
			DialogQueue = new Queue<DialogView>();
			CurrentDialogs = new List<DialogView>();
			UI = ui;
		}

		public T CreateAndQueueDialog<T>(string prefab, bool skipQueue = false) where T : DialogView
		{
			T dialog = CreateDialog<T>(prefab);
			Queue(dialog, skipQueue);
			return dialog;
		}

		public T CreateDialog<T>(string prefab) where T : DialogView
		{
			GameObject dialogObject = Resources.Load("DialogPrefabs/" + prefab) as GameObject;
			dialogObject = Object.Instantiate(dialogObject, Vector3.zero, Quaternion.identity) as GameObject;
			Radical.SetParent(dialogObject, UI.DialogLayer);
			T dialog = dialogObject.GetComponent<T>();
			return dialog;
		}

		public void Queue(DialogView dialog, bool skipQueue = false)
		{
			// Hidden first so a queued dialog stays invisible until PopNext opens it.
			dialog.gameObject.SetActive(false);

			if (skipQueue)
			{
				OpenDialog(dialog);
			}
			else
			{
				DialogQueue.Enqueue(dialog);
				if (CurrentDialogs.Count == 0)
				{
					PopNext();
				}
			}
		}

		private void PopNext()
		{
			if (DialogQueue.Count == 0)
			{
				return;
			}

			DialogView dialog = DialogQueue.Dequeue();
			OpenDialog(dialog);
		}

		private void OpenDialog(DialogView dialog)
		{
			dialog.Open();
			CurrentDialogs.Add(dialog);
			UI.ShowModalBG();
		}

		public void OnCloseDialog(DialogView dialog)
		{
			CurrentDialogs.Remove(dialog);
			if (CurrentDialogs.Count == 0)
			{
				UI.HideModalBG();
			}
			PopNext();
		}

		public List<DialogView> GetCurrentDialogs()
		{
			return CurrentDialogs;
		}
	}
}
