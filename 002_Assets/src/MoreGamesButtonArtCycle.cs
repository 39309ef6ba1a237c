/*
 * Rotates three caption meshes on the more-games button with one HOTween sequence, showing only
 * one at a time. The first caption shows at Start. Callbacks switch to the second at 3 seconds,
 * the third at 4, and back to the first at 5. The appended 5-second interval pads the sequence to
 * 10 seconds.
 */
using UnityEngine;
using Holoville.HOTween;

public class MoreGamesButtonArtCycle : MonoBehaviour
{
    public tk2dTextMesh[] Sprites;

    private int curIndex;

    private Sequence cycle;
	// Use this for initialization
	void Start () 
    {
        foreach (var sprite in Sprites)
        {
            sprite.gameObject.SetActive(false);
        }
        // Needs at least three entries in Sprites, because the callbacks index 0 to 2.
        Sprites[0].gameObject.SetActive(true);
        
        cycle = new Sequence(new SequenceParms().Loops(-1));

        cycle.InsertCallback(3f, () => { Sprites[1].gameObject.SetActive(true); Sprites[0].gameObject.SetActive(false); });
        cycle.InsertCallback(4f, () => { Sprites[2].gameObject.SetActive(true); Sprites[1].gameObject.SetActive(false); });
        cycle.InsertCallback(5f, () => { Sprites[0].gameObject.SetActive(true); Sprites[2].gameObject.SetActive(false); });
        cycle.AppendInterval(5f);
        cycle.Play();
	}

	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy()
    {
        if (cycle != null)
        {
            // Killing the sequence stops its callbacks from touching destroyed captions.
            cycle.Kill();
        }
    }
}
