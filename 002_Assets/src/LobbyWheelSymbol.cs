/*
 * Holds one wheel slot's sprite and amount text, plus the angle and slice index that LobbyWheel
 * assigns when it builds the wheel.
 */
using UnityEngine;

public class LobbyWheelSymbol : MonoBehaviour
{
    public tk2dSprite Sprite;
    public tk2dTextMesh Text;

    public float OffsetRadians
    {
        get;set;
    }

    public int Index
    {
        get;set;
    }

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
