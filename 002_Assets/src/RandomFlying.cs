/*
 * Plays the sprite's "Swim" clip at a random 15 to 40 fps from a random start offset, so each copy
 * is out of step with the others. After each clip ends it picks the next one: after "Turn" it
 * always plays "Swim"; otherwise it plays "Swim" with a 3-in-4 chance and "Turn" with a 1-in-4
 * chance.
 */
using UnityEngine;

public class RandomFlying : MonoBehaviour {

	bool direction = false;

	tk2dSpriteAnimator tk2dAnimation;
	
	tk2dSpriteAnimationClip swimClip;
	
	tk2dSpriteAnimationClip turnClip;
	
	float fps = 30.0f;

	// Use this for initialization
	void Start () {
		fps = Random.Range(15.0f, 40.0f);
		tk2dAnimation = GetComponent<tk2dSpriteAnimator>();
		tk2dAnimation.AnimationCompleted = AnimationComplete;
		
		swimClip = tk2dAnimation.Library.GetClipByName("Swim");
		turnClip = tk2dAnimation.Library.GetClipByName("Turn");
		
		tk2dAnimation.Play(swimClip, Random.Range(0.0f, 1.0f), fps);
	}
	
	void AnimationComplete(tk2dSpriteAnimator caller, tk2dSpriteAnimationClip clip) {
		if (clip.name == "Turn") {
			direction = !direction;
			tk2dAnimation.Play(swimClip, 0, fps);
		} else {
			// Random.Range with ints excludes 4, giving values 0 to 3, so three of the four values
			// choose swimClip.
			tk2dAnimation.Play(Random.Range(0, 4) < 3 ? swimClip : turnClip, 0, fps);
		}
	}

}
