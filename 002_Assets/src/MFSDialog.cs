/*
 * Friend picker for sending gifts. Populate drops friends whose IDs are in the static SentRequests
 * set, shows up to 50 of the rest in random order in a two-column grid, and wires each checkbox
 * into SelectedFriends. Send targets the checked friends and Send All targets every shown cell.
 * Both add the IDs to SentRequests and then repopulate, so those friends disappear from the grid.
 * Because the set is static, it is shared with FBGiftInbox and persists across dialog instances.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class MFSDialog : DialogView {
	public static HashSet<string> SentRequests = new HashSet<string>();

	public tk2dTextMesh Title;
	public tk2dTextMesh Description;
	public tk2dUIScrollableArea ScrollArea;
	public GameObject NoFriendsDisplay;

	public tk2dUIItem SendButton;
	public tk2dUIItem SendAllButton;
	public tk2dUIItem CloseButton;

	public FBFriendCell FriendCellPrefab;

	List<FBFriendCell> FriendCells;

	List<FBUser> SelectedFriends;
	List<FBUser> AllFriends;

	OpenGraphGift GiftConfig;

	void Start() {
		if (CloseButton != null) {
			CloseButton.OnClick += CloseButton_OnClick;
		}

		if (SendButton != null) {
			SendButton.OnClick += SendButton_OnClick;
		}

		if (SendAllButton != null) {
			SendAllButton.OnClick += SendAllButton_OnClick;
		}

		FacebookGiftConfig config = PlatformConstants.GetConfig<FacebookGiftConfig>();
		if (config != null) {
			GiftConfig = config.Gifts[0];
		}
	}

	void SendAllButton_OnClick () {
		// Only the displayed cells are targeted, at most 50, not every entry in AllFriends.
		var userIds = FriendCells.Select(c => c.User).Select(u => u.Id);
		string[] toArray = userIds.ToArray();

		foreach (var uid in toArray) {
			SentRequests.Add(uid);
		}

		if (GiftConfig != null) {
			FacebookManager.Instance.SendGift(GiftConfig.ObjectId, GiftConfig.Message, toArray, GiftConfig.Title, GiftConfig.Data);
		}

		// AllFriends still holds the just-sent users, and the SentRequests filter in Populate
		// removes them.
		Populate(AllFriends);
	}

	void SendButton_OnClick() {
		if (SelectedFriends.Count == 0) {
			return;
		}

		var arr = SelectedFriends.Select(f => f.Id).ToArray();

		foreach (var uid in arr) {
			SentRequests.Add(uid);
		}

		if (GiftConfig != null) {
			// The event is logged only when a gift is configured, together with the number of
			// recipients.
			StatsManager.Instance.LogEvent("FacebookGiftReciprocated", new Dictionary<string,object>() {{"id", GiftConfig.ObjectId}, {"amount", arr.Length}});
			FacebookManager.Instance.SendGift(GiftConfig.ObjectId, GiftConfig.Message, arr, GiftConfig.Title, GiftConfig.Data);
		}

		Populate(AllFriends);
	}

	void CloseButton_OnClick() {
		base.Close();
	}

	void OnDestroy() {
		if (CloseButton != null) {
			CloseButton.OnClick -= CloseButton_OnClick;
		}
	}

	void ClearContent() {
		if (ScrollArea == null) {
			return;
		}

		if (ScrollArea.contentContainer == null) {
			return;
		}

		// Selection is reset each time, because the old cells are being destroyed.
		SelectedFriends = new List<FBUser>();

		// Destroy is deferred until the end of the frame, so childCount stays stable while this
		// loop runs.
		for (int i = 0; i < ScrollArea.contentContainer.transform.childCount; ++i) {
			GameObject.Destroy(ScrollArea.contentContainer.transform.GetChild(i).gameObject);
		}

		if (FriendCells != null) {
			foreach (var cell in FriendCells) {
				if (cell.Checkbox != null) {
					cell.Checkbox.OnToggle -= Checkbox_OnToggle;
				}
			}
		}
	}

	public void Populate(List<FBUser> allUsers) {
		ClearContent();
		// This runs before the checks below and uses SendButton's collider, so SendButton must be
		// assigned.
		EnableSendButton(false);

		if (FriendCellPrefab == null) {
			Debug.LogError("No FriendCellPrefab assigned in MFSDialog");
			return;
		}

		if (ScrollArea == null || ScrollArea.contentContainer == null) {
			Debug.LogError("No content container in scroll area in MFSDialog");
			return;
		}

		AllFriends = (from u in allUsers
		              where !SentRequests.Contains(u.Id)
		              select u).ToList();

		// With nobody left, the empty-state display is shown and both send buttons are hidden.
		if (AllFriends.Count == 0) {
			if (NoFriendsDisplay != null) {
				NoFriendsDisplay.SetActive(true);
			}

			if (SendButton != null) {
				SendButton.gameObject.SetActive(false);
			}

			if (SendAllButton != null) {
				SendAllButton.gameObject.SetActive(false);
			}

			return;
		}

		// OrderBy computes one random key per friend, which shuffles the list before the first 50
		// are taken.
		var users = (from u in AllFriends
		             orderby UnityEngine.Random.value
		             select u).Take(50).ToArray();

		FriendCells = new List<FBFriendCell>();

		FBUser user = null;
		for (int i = 0; i < users.Length; ++i) {
			user = users[i];

			FBFriendCell objToSpawn = Instantiate(FriendCellPrefab, Vector3.zero, Quaternion.identity) as FBFriendCell;
			objToSpawn.Populate(user);
			
			objToSpawn.transform.parent = ScrollArea.contentContainer.transform;
			int x = i % 2;
			int y = i / 2;
			// Cell i goes to column i % 2 and row i / 2; i = 5 lands at (265, -150).
			objToSpawn.transform.localPosition = new Vector3(x * (265), (y * -60) - 30, 0);

			if (objToSpawn.Checkbox != null) {
				objToSpawn.Checkbox.OnToggle += Checkbox_OnToggle;
			}

			FriendCells.Add(objToSpawn);
		}
		ScrollArea.ContentLength = ScrollArea.MeasureContentLength() - 60;
	}

	void Checkbox_OnToggle(tk2dUIToggleButton obj) {
		FBFriendCell cell = FriendCells.FirstOrDefault(c => c.Checkbox == obj);
		if (cell == null) {
			return;
		}

		// Unchecking removes the user from the selection, and Send is enabled while at least one
		// friend is selected.
		if (obj.IsOn) {
			SelectedFriends.Add(cell.User);
		} else {
			SelectedFriends.Remove(cell.User);
		}

		EnableSendButton(SelectedFriends.Count > 0);
	}

	void EnableSendButton(bool enable) {
		string gray = "ui_button_chrome_gray";
		string green = "ui_button_chrome_green";

		string sprite = enable ? green : gray;

		// Disabling the collider stops clicks, and the sprite swap gives a gray or green look to
		// match.
		SendButton.GetComponent<Collider>().enabled = enable;

		var slicedSprite = SendButton.GetComponent<tk2dSlicedSprite>();
		if (slicedSprite) {
			slicedSprite.SetSprite(sprite);
		}
	}
}
