/*
 * Moves a holder transform sideways so that a group of tk2d text meshes stays centred as their
 * text changes. Start records the group's starting width, and each Recenter measures it again and
 * shifts Holder by half the growth, so callers must invoke Recenter after editing any text.
 */
using UnityEngine;

/// <summary>
/// Allows for centering of text childed under a transform
/// </summary>
public class CenteredText : MonoBehaviour
{
    public Transform Holder;
    public tk2dTextMesh[] TextFields;

    public float Width
    {
        get;
        set;
    }

    private float DefaultWidth
    {
        get;
        set;
    }

    //---------------------------------------------------------------
    private void Start()
    {
        DefaultWidth = CalculateWidth();
    }

    public void Recenter ()
    {
        if (DefaultWidth == 0.0f)
        {
            DefaultWidth = CalculateWidth();
        }

        Width = CalculateWidth ();

        // Example: a default width of 2 and a new width of 4 give x = 1, so Holder moves right by
        // 1 while its y and z are kept.
        float x = (Width - DefaultWidth) / 2;
        if (Holder != null)
        {
            Holder.localPosition = new Vector3 (x, Holder.localPosition.y, Holder.localPosition.z);
        }
    }

    private float CalculateWidth ()
    {
        // A default Bounds covers only the origin, so the measured span always includes x = 0, and
        // an empty TextFields array gives a width of 0.
        Bounds bounds = new Bounds();

        foreach (tk2dTextMesh text in TextFields)
        {
            Bounds cur = text.GetEstimatedMeshBoundsForString(text.text);
            if (cur.min.x < bounds.min.x)
            {
                bounds.min = new Vector3(cur.min.x, 0.0f);
            }
            if (cur.max.x > bounds.max.x)
            {
                bounds.max = new Vector3(cur.max.x, 0.0f);
            }
        }

        float width = bounds.max.x - bounds.min.x;

        return width;
    }
}
