/*
 * Pachinko ball that spawns an effect and plays its hit sound on Start, passes peg collisions and
 * bucket trigger entries to View, and plays the hit sound of other colliders it strikes.
 */
using UnityEngine;

public class PachinkoBall : MonoBehaviour {
	public PachinkoBonusView View;
	
	public GameObject SpawnEffectPrefab;
	public GameObject ExpireEffectPrefab;
	public FlyupText FlyupTextPrefab;
	
	public int Multiplier = 1;
	
	void Start()
	{
		Vector3 hitPosition = this.transform.position;
		
		if (SpawnEffectPrefab != null)
		{
			GameObject newEffect = Instantiate(SpawnEffectPrefab, hitPosition, Quaternion.identity) as GameObject;
		}
		
		PachinkoHitSound hitSound = GetComponent<PachinkoHitSound>();
		if (hitSound != null)
		{
			hitSound.Hit(false);
		}
	}
	
	public void Expire()
	{
		Vector3 hitPosition = this.transform.position;
		
		if (ExpireEffectPrefab != null)
		{
			GameObject newEffect = Instantiate(ExpireEffectPrefab, hitPosition, Quaternion.identity) as GameObject;
		}
	}
	
	public void FireText(string text) 
	{
		Vector3 hitPosition = this.transform.position;
		// The flyup text starts 75 units above the ball.
		hitPosition.y += 75;

		FlyupText flyup = Instantiate(FlyupTextPrefab, hitPosition, Quaternion.identity) as FlyupText;

		flyup.Fire(text, hitPosition);
	}
	
	/// <summary>
	/// Any multiplier above 1 shows the multiplier sprite; 1 or less shows the plain ball.
	/// </summary>
	public void setMultiplier(int newMultiplier) 
	{
		Multiplier = newMultiplier;
		if (Multiplier > 1) 
		{
			gameObject.GetComponent<tk2dSprite>().SetSprite("Pachinko_Ball_Multiplier");
		} 
		else 
		{
			gameObject.GetComponent<tk2dSprite>().SetSprite("Pachinko_Ball");
		}
	}
	
	void OnCollisionEnter2D(Collision2D collision)
	{		
		PachinkoPeg peg = collision.gameObject.GetComponent<PachinkoPeg>();
		if (peg != null)
		{
			View.PegHit(this, peg);
			// Returning here lets the view alone handle a peg; the hit-sound branch runs only for
			// other colliders.
			return;
		}
		
		PachinkoHitSound hitSound = collision.gameObject.GetComponent<PachinkoHitSound>();
		if (hitSound != null)
		{
			hitSound.Hit(false);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		PachinkoBucketArea bucket = other.GetComponent<PachinkoBucketArea>();

		if (bucket != null)
		{
			View.BucketHit(this, bucket);
		}
	}
}
