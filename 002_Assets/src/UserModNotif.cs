/*
 * Notification view whose play action loads the lobby loader scene.
 */
using UnityEngine;

public class UserModNotif : MonoBehaviour {

	public tk2dTextMesh Text;
	
	public void UIPlay()
    {
        Application.LoadLevel("LobbyLoader");
    }
}
