/*
 * Shows one incoming Facebook gift request as a row with the sender's name, profile picture and
 * accept and delete buttons. The owning list calls Populate to attach the request and two
 * callbacks, and the button clicks hand the cell back through those callbacks. The picture arrives
 * later, through a coroutine that downloads it and lays it across the sprite's quad. Dispose drops
 * the callbacks and button handlers, and it runs again from OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System;

public class FBGiftCell : MonoBehaviour {

	public tk2dSprite Image;
	public tk2dTextMesh Name;
	public tk2dUIItem AcceptButton;
	public tk2dUIItem DeleteButton;

	private Action<FBGiftCell> OnAccept;
	private Action<FBGiftCell> OnDelete;

	public FBRequest Request {get; private set;}

	void Start() {
		if (AcceptButton != null) {
			AcceptButton.OnClick += AcceptButton_OnClick;
		}

		if (DeleteButton != null) {
			DeleteButton.OnClick += DeleteButton_OnClick;
		}
	}

	public void Populate(FBRequest request, FBUser friend, Action<FBGiftCell> onAccept, Action<FBGiftCell> onDelete) {
		Request = request;
		OnAccept = onAccept;
		OnDelete = onDelete;

		// With no matching friend the text falls back to a generic name and no picture is loaded;
		// the label is only written when the request has a sender.
		string firstName = friend != null ? friend.FirstName : "A friend";

		if (Name != null && request.From != null) {
			Name.text = firstName + " sent you a gift.";
		}

		if (friend != null) {
			string url = friend.ImageUrl;
			// The coroutine runs on UnityRunner.Instance rather than on this cell, so its lifetime
			// follows that object.
			UnityRunner.Instance.StartCoroutine(LoadProfilePic(url, (t) => {
				if (t == null) {
					Debug.LogError("Bad texture from profile pic");
					return;
				}
			
				var renderer = Image.gameObject.GetComponent<Renderer>();
				renderer.material.mainTexture = t;

				var mesh = Image.gameObject.GetComponent<MeshFilter>();
				// This expects the mesh to have at least four UV entries; the corners are set to
				// (0,0) through (1,1) so the downloaded texture fills the whole quad.
				Vector2[] uvs = mesh.sharedMesh.uv;
				uvs[0] = new Vector2(0, 0);
				uvs[1] = new Vector2(1, 0);
				uvs[2] = new Vector2(0, 1);
				uvs[3] = new Vector2(1, 1);

				mesh.sharedMesh.uv = uvs;

			}));
		}
	}

	public void Dispose() {
		// After this, clicks do nothing, because both click handlers check for null callbacks.
		OnAccept = null;
		OnDelete = null;
		Request = null;

		if (AcceptButton != null) {
			AcceptButton.OnClick -= AcceptButton_OnClick;
		}

		if (DeleteButton != null) {
			DeleteButton.OnClick -= DeleteButton_OnClick;
		}
	}

	void OnDestroy() {
		Dispose();
	}

	private void DeleteButton_OnClick() {
		if (OnDelete != null) {
			OnDelete(this);
		}
	}

	private void AcceptButton_OnClick() {
		if (OnAccept != null) {
			OnAccept(this);
		}
	}

	private IEnumerator LoadProfilePic(string url, Action<Texture2D> callback) {
		using (WWW www = new WWW(url)) {
			yield return www;
			if (callback != null) {
				// A texture is passed only when the download reports no error; otherwise the
				// callback gets null, and the caller logs and returns.
				callback(string.IsNullOrEmpty(www.error) ? www.texture : null);
			}
		}
	}
}
