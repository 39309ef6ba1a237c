/*
 * Dialog that lists pending gift requests as a vertical column of FBGiftCell rows, 60 units apart.
 * Populate builds one row per request and matches each sender to the friends list. Row accept and
 * delete clicks come back to OnRequestAccept and OnRequestDelete, which remove the row and delete
 * the request through FacebookManager. Accepting also grants 500 credits and, when a gift is
 * configured, sends a gift back. Accept All does this for every row and then sends one batched
 * gift to the distinct senders.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class FBGiftInbox : DialogView {

	public tk2dUIItem CloseButton;
	public tk2dUIItem AcceptAllButton;
	public tk2dUIItem SendGiftsButton;
	public tk2dUIScrollableArea ScrollArea;
	public GameObject NoRequestsDisplay;
	public FBGiftCell GiftCellPrefab;

	List<FBGiftCell> GiftCells;

	/// <summary>
	/// Row i sits at y = -60 * i, so the fourth row (i = 3) is at -180.
	/// </summary>
	static int CellSpaceY = 60;

	Action OnSendGifts;
	Action<FBRequest, int> OnOpenGift;

	FacebookGiftConfig Config;
	OpenGraphGift GiftConfig;

	void Start() {
		if (CloseButton != null) {
			CloseButton.OnClick += CloseButton_OnClick;
		}

		if (AcceptAllButton != null) {
			AcceptAllButton.OnClick += AcceptAllButton_OnClick;
		}

		if (SendGiftsButton != null) {
			SendGiftsButton.OnClick += SendGiftsButton_OnClick;
		}

		Config = PlatformConstants.GetConfig<FacebookGiftConfig>();
		if (Config == null) {
			Debug.LogWarning ("FacebookGiftConfig not defined. Unable to send gifts");
		} else if (Config.Gifts != null && Config.Gifts.Count > 0) {
			//assume a single gift
			GiftConfig = Config.Gifts [0];
		}
	}

	void ClearDisplay() {
		if (GiftCells == null || GiftCells.Count == 0) {
			return;
		}

		foreach (var cell in GiftCells) {
			// Only the GameObjects are destroyed here; Populate replaces the list itself right
			// afterwards.
			GameObject.Destroy(cell.gameObject);
		}
	}

	public void Populate(List<FBRequest> requests, List<FBUser> friends, Action onSendGifts, Action<FBRequest, int> onOpenGift) {
		if (GiftCellPrefab == null) {
			Debug.LogError("GiftCellPrefab not defined in FBGiftInbox");
			return;
		}

		if (ScrollArea == null || ScrollArea.contentContainer == null) {
			Debug.LogError("ContentContainer for the scroll area is invalid");
			return;
		}

		ClearDisplay();

		OnSendGifts = onSendGifts;
		OnOpenGift = onOpenGift;

		GiftCells = new List<FBGiftCell>();

		bool noRequests = requests == null || requests.Count == 0;
		bool haveRequests = !noRequests;

		ShowOutOfGifts(noRequests);
		if (haveRequests) {
			for (int i = 0; i < requests.Count; i++) {
				FBGiftCell cell = GameObject.Instantiate(GiftCellPrefab, Vector3.zero, Quaternion.identity) as FBGiftCell;

				cell.transform.parent = ScrollArea.contentContainer.transform;
				cell.transform.localPosition = new Vector3(0, i * -CellSpaceY);

				// FirstOrDefault runs the lambda at once, so it sees the current i; friends must
				// be non-null whenever there are requests, and a null result makes the cell show a
				// generic name.
				FBUser friend = friends.FirstOrDefault((f) => {
					return requests[i].From != null && f.Id == requests[i].From.Id;
				});

				cell.Populate(requests[i], friend, OnRequestAccept, OnRequestDelete);

				GiftCells.Add(cell);
			}
		}

		// The content is measured after every row is placed, so the scroll length covers them all.
		ScrollArea.ContentLength = ScrollArea.MeasureContentLength();
	}

	void ShowOutOfGifts(bool value) {
		NoRequestsDisplay.SetActive(value);
		AcceptAllButton.gameObject.SetActive(!value);
	}

	void Close() {
		base.Close();
	}

	void OnRequestAccept(FBGiftCell cell) {
		if (GiftConfig != null && cell.Request.From != null) {
			var toArr = new [] {cell.Request.From.Id};
			FacebookManager.Instance.SendGift(GiftConfig.ObjectId, GiftConfig.Message, toArr, GiftConfig.Title, GiftConfig.Data);
		}

		// ClearCell runs before GrantGift, so OnOpenGift gets the count without this row; for
		// example, accepting one of three rows reports 2.
		ClearCell(cell);
		GrantGift(cell.Request);
		FacebookManager.Instance.DeleteRequest(cell.Request.Id);
	}

	void OnRequestDelete(FBGiftCell cell) {
		ClearCell(cell);
		FacebookManager.Instance.DeleteRequest(cell.Request.Id);
	}

	void AcceptAllButton_OnClick() {
		if (GiftCells == null || GiftCells.Count == 0) {
			return;
		}

		List<string> UserIDs = new List<string>();

		// The loop iterates over a copy because ClearCell removes entries from GiftCells. Rows
		// with no request are skipped and stay in place.
		var cells = new List<FBGiftCell>(GiftCells);
		foreach (var cell in cells) {
			FBRequest r = cell.Request;
			if (r == null) {
				continue;
			}
			if (r.From != null && !string.IsNullOrEmpty(r.From.Id)) {
				UserIDs.Add(r.From.Id);
			}
			FacebookManager.Instance.DeleteRequest(r.Id);
			// Repositioning is skipped because every row is being removed anyway; GrantGift then
			// reports a falling count, such as 2, 1, 0 for three rows.
			ClearCell(cell, false);
			GrantGift(r);
		}

		if (UserIDs.Count > 0 && GiftConfig != null) {
			// Duplicate senders collapse into one recipient, and each one goes into
			// MFSDialog.SentRequests so that the friend picker hides them.
			var toArr = UserIDs.Distinct().ToArray();
			foreach (var uid in toArr) {
				MFSDialog.SentRequests.Add(uid);
			}
			FacebookManager.Instance.SendGift(GiftConfig.ObjectId, GiftConfig.Message, toArr, GiftConfig.Title, GiftConfig.Data);
		}
	}

	void CloseButton_OnClick() {
		Close();
	}

	void SendGiftsButton_OnClick() {
		Close();

		if (OnSendGifts != null) {
			OnSendGifts();
		}
	}

	void GrantGift(FBRequest request) {
		UserManager.Instance.User.Credits += 500;
		UserManager.Instance.Save(true);

		if (OnOpenGift != null) {
			OnOpenGift(request, GiftCells.Count);
		}
	}

	void ClearCell(FBGiftCell cell, bool animate = true) {
		int row = GiftCells.IndexOf(cell);
		// A cell not in the list is only disposed and is not destroyed.
		if (row < 0) {
			cell.Dispose();
			return;
		}

		GiftCells.Remove(cell);
		GameObject.Destroy(cell.gameObject);

		if (GiftCells.Count == 0) {
			ShowOutOfGifts(true);
			return;
		}

		if (!animate) {
			return;
		}

		// Later rows shift up into the freed slot; removing index 1 of four moves the old rows 2
		// and 3 to y = -60 and -120.
		for (int i = row; i < GiftCells.Count; i++) {
			FBGiftCell c = GiftCells[i];

			c.transform.localPosition = new Vector3(0, i * -CellSpaceY);
		}
	}
}
