/*
 * Rescales a 2D Toolkit sprite, or this transform, in proportion to how much wider the screen is
 * than 4:3, and re-lays out child sprites by the same factor. It also runs in the editor and
 * checks every frame, but only does work when the aspect ratio changes.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ScaleToScreenWidth : MonoBehaviour {

    public Vector3 startingScale;
    public Vector3[] ChildrenPos;
    public bool useSpriteScale = true;
    /// <summary>
    /// -1 never equals a real aspect ratio, so the first Rescale always applies.
    /// </summary>
    private float curRatio = -1f;

	// Use this for initialization
	void Start () {
        Rescale();
	}
	
	// Update is called once per frame
	void Update () {
        Rescale();
	}

    private void Rescale() {

        float screenRatio = (float)Screen.width / Screen.height;

        if (screenRatio != curRatio) {
            curRatio = screenRatio;

            float goalRatio = 4f / 3f;
            // Example: on a 16:9 screen the factor is 1.778 / 1.333 = 1.333, so a startingScale of
            // (1, 1, 1) becomes (1.333, 1.333, 1); z is never scaled.
            Vector3 updatedScale = new Vector3(this.startingScale.x * screenRatio / goalRatio, this.startingScale.y * screenRatio / goalRatio, this.startingScale.z);

            if (useSpriteScale) {
                if (this.GetComponent<tk2dSprite>() != null) {
                    this.GetComponent<tk2dSprite>().scale = updatedScale;
                }
            } else {
                //ScaleToScreenWidth should be the parent that is repositioned, the children need to be repositioned as well.
                transform.localScale = updatedScale;
            }

            //Just a hack for the platform
            if (ChildrenPos != null) {
                for (int i = 0; i < transform.childCount; i++) {
                    // Children beyond the length of ChildrenPos keep their position and scale.
                    if (ChildrenPos.Length > i) {
                        Transform child = transform.GetChild(i);
                        child.transform.position = Vector3.zero;
                        child.localPosition = ChildrenPos[i] * (screenRatio / goalRatio);
                        child.GetComponent<tk2dSprite>().scale = updatedScale;

                    }
                }
            }
        }
    }
}
