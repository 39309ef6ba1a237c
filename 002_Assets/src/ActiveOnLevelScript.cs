using UnityEngine;

/// <summary>
/// Attached to an object to have it toggled on/off should the 
/// player's level reach the provided value
/// </summary>
public class ActiveOnLevelScript : MonoBehaviour
{
    public int Level = 0;
    public bool Invert = false;

    private void Start ()
    {
        bool active = UserManager.Instance.User.Level.LevelNum >= Level;
        if (Invert)
        {
            active = !active;
        }

        gameObject.SetActive (active);
    }
}
