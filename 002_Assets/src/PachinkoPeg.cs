/*
 * A board peg whose multiplier value and sprite SetMultiplierValue keeps in step. Hit only spawns
 * a particle, while PachinkoBonusView.PegHit decides whether the multiplier passes to the ball and
 * moves it to another peg.
 */
using UnityEngine;

public class PachinkoPeg : MonoBehaviour
{
    public string MultiplierSprite;
    public string StandardSprite;
    public GameObject StandardHitPrefab;
    public GameObject MultiplierHitPrefab;
    public int Multiplier = 1;

    /// <summary>
    /// Any value above 1 shows the multiplier sprite, and 1 or less shows the standard one.
    /// </summary>
    public void SetMultiplierValue(int val)
    {
        Multiplier = val;
        if (Multiplier > 1)
        {
            gameObject.GetComponent<tk2dSprite>().SetSprite(MultiplierSprite);
        }
        else
        {
            gameObject.GetComponent<tk2dSprite>().SetSprite(StandardSprite);
        }
    }

    /// <summary>
    /// A missing prefab for the chosen kind of hit is skipped.
    /// </summary>
    public void Hit(bool multiplier=false)
    {
        Vector3 localPos = transform.position;

        // stick it just behind the peg so it doesn't show on top
        localPos.z -= 1;

        if (multiplier)
        {
            if (MultiplierHitPrefab != null)
            {
                var newHitParticle = Instantiate(MultiplierHitPrefab, localPos, Quaternion.identity) as GameObject;
            }
        }
        else
        {
            if (StandardHitPrefab != null)
            {
                var newHitParticle = Instantiate(StandardHitPrefab, localPos, Quaternion.identity) as GameObject;
            }
        }
    }
}
