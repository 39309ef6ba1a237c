/*
 * Animates a swimmer like the flyer does: the "Swim" clip plays at a random 15 to 40 fps from a
 * random offset, and after each clip a 1-in-4 chance picks "Turn". After a "Turn", the sprite's x
 * scale is negated so it faces the other way, and "Swim" plays again.
 */
using UnityEngine;

public class RandomSwimming : MonoBehaviour {

	bool direction = false;

	tk2dSpriteAnimator tk2DSpriteAnimation;

	tk2dSprite sprite;
	
	tk2dSpriteAnimationClip swimClip;
	
	tk2dSpriteAnimationClip turnClip;
	
	float fps = 30.0f;

	// Use this for initialization
	void Start ()
	{
		fps = Random.Range(15.0f, 40.0f);
		sprite = GetComponent<tk2dSprite>();
		tk2DSpriteAnimation = GetComponent<tk2dSpriteAnimator>();
		tk2DSpriteAnimation.AnimationCompleted = AnimationComplete;
		
		swimClip = tk2DSpriteAnimation.Library.GetClipByName("Swim");
		turnClip = tk2DSpriteAnimation.Library.GetClipByName("Turn");
		
		tk2DSpriteAnimation.Play(swimClip, Random.Range(0.0f, 1.0f), fps);
	}
	
	void AnimationComplete(tk2dSpriteAnimator caller, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == "Turn") {
			direction = !direction;
			// Negating only x mirrors the sprite horizontally and keeps its y and z scale.
			sprite.scale = new Vector3(-sprite.scale.x, sprite.scale.y, sprite.scale.z);
			tk2DSpriteAnimation.Play(swimClip, 0, fps);
		} else {
			tk2DSpriteAnimation.Play(Random.Range(0, 4) < 3 ? swimClip : turnClip, 0, fps);
		}
	}
}
