/*
 * Fills a row of up to one icon and four text meshes. Each element whose argument is an empty
 * string is hidden, and every other element is shown and set.
 */
using UnityEngine;

public class TournamentInfoLines : MonoBehaviour 
{
    public tk2dSprite Icon;
    public tk2dTextMesh Text1;
    public tk2dTextMesh Text2;
    public tk2dTextMesh Text3;
    public tk2dTextMesh Text4;

    // Use this for initialization
    void Start () 
    {
	
    }

    // Update is called once per frame
    void Update () 
    {

    }

    /// <summary>
    /// All arguments default to empty, so a call with fewer arguments hides the trailing texts, and
    /// fields left unassigned are skipped. Only an exact empty string hides an element; a null
    /// argument counts as present and shows it. For example SetInfo("Rank-Gold", "1") shows the
    /// icon and Text1 and hides Text2 to Text4.
    /// </summary>
    public void SetInfo(string icon = "", string text1 = "", string text2 = "", string text3 = "", string text4 = "")
    {
        if (Icon != null)
        {
            if (icon != string.Empty)
            {
                Icon.gameObject.SetActive(true);
                Icon.SetSprite(icon);
            }
            else
            {
                Icon.gameObject.SetActive(false);
            }
        }

        if (Text1 != null)
        {
            if (text1 != string.Empty)
            {
                Text1.gameObject.SetActive(true);
                Text1.text = text1;
            }
            else
            {
                Text1.gameObject.SetActive(false);
            }
        }

        if (Text2 != null)
        {
            if (text2 != string.Empty)
            {
                Text2.gameObject.SetActive(true);
                Text2.text = text2;
            }
            else
            {
                Text2.gameObject.SetActive(false);
            }
        }

        if (Text3 != null)
        {
            if (text3 != string.Empty)
            {
                Text3.gameObject.SetActive(true);
                Text3.text = text3;
            }
            else
            {
                Text3.gameObject.SetActive(false);
            }
        }

        if (Text4 != null)
        {
            if (text4 != string.Empty)
            {
                Text4.gameObject.SetActive(true);
                Text4.text = text4;
            }
            else
            {
                Text4.gameObject.SetActive(false);
            }
        }
    }
}
