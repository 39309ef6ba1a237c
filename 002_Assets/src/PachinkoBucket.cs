/*
 * Draws one pachinko bucket, showing the reward it pays (a diamond sprite for Exp, a coin
 * otherwise), optionally sliding between two local x limits, and playing particles and a doober
 * burst when hit. PachinkoBonusView calls SetValue from Reset and Init, and Hit from BucketHit.
 */
using Engine;
using UnityEngine;

public class PachinkoBucket : MonoBehaviour
{
    public bool Moving;
    public float LeftEdge;
    public float RightEdge;
    public float MoveSpeed;
    public tk2dTextMesh RewardText;
    public tk2dSprite RewardImage;
    public GameObject StandardHitPrefab;
    public GameObject MultiplierHitPrefab;
    public DooberEmitter ExpEmitter;
    public DooberEmitter CreditsEmitter;

    /// <summary>
    /// True means moving right. It starts false, so a moving bucket first heads left.
    /// </summary>
    private bool movingDirection;

    private void Start()
    {
    }

    /// <summary>
    /// A null resource hides both the image and the text.
    /// </summary>
    public void SetValue(Resource resource)
    {
        if (resource == null)
        {
            RewardImage.gameObject.SetActive(false);
            RewardText.gameObject.SetActive(false);
        }
        else
        {
            RewardImage.gameObject.SetActive(true);
            RewardText.gameObject.SetActive(true);

            if (resource.Name == "Exp")
            {
                RewardImage.SetSprite("pachinko_diamond");
            }
            else
            {
                RewardImage.SetSprite("pachinko_coin");
            }

            RewardText.text = Util.CreditFormat(resource.Count, true, true, Util.DecimalFormat.OptionalDecimals);
            RewardText.Commit();
        }
    }

    /// <summary>
    /// Overshooting an edge clamps to it and reverses direction. For example, at x 95 with speed
    /// 100, a 0.1-second frame and RightEdge 100, x becomes 105, is clamped to 100, and the bucket
    /// turns left.
    /// </summary>
    void Update()
    {
        // if moving, slide side to side between the edges
        if (Moving)
        {
            Vector3 localPos = transform.localPosition;

            // move right
            if (movingDirection)
            {
                localPos.x += MoveSpeed * Time.deltaTime;

                if (localPos.x > RightEdge)
                {
                    movingDirection = false;
                    localPos.x = RightEdge;
                }
            }
            else
            {
                localPos.x -= MoveSpeed * Time.deltaTime;

                if (localPos.x < LeftEdge)
                {
                    movingDirection = true;
                    localPos.x = LeftEdge;
                }
            }

            transform.localPosition = localPos;
        }
    }
        
    /// <summary>
    /// The particle prefab is chosen by the multiplier flag and spawned at the world position; a
    /// missing prefab is skipped. Type "Exp" uses the exp emitter and any other type uses the
    /// credits emitter. The big burst emits 20 doobers over a 400-wide rect with 0 as the second
    /// argument, while the normal burst emits 5 over a 200-wide rect with 1.
    /// </summary>
    public void Hit(bool bigDoobers, string type, bool multiplier=false)
    {
        Vector3 localPos = transform.position;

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

        if (type == "Exp")
        {
            if (bigDoobers)
            {
                ExpEmitter.Emit(20, 0.0f, new Rect(-200.0f, 100.0f, 400.0f, 100.0f));
            }
            else
            {
                ExpEmitter.Emit(5, 1.0f, new Rect(-100.0f, 100.0f, 200.0f, 100.0f));
            }
        }
        else
        {
            if (bigDoobers)
            {
                CreditsEmitter.Emit(20, 0.0f, new Rect(-200.0f, 100.0f, 400.0f, 100.0f));
            }
            else
            {
                CreditsEmitter.Emit(5, 1.0f, new Rect(-100.0f, 100.0f, 200.0f, 100.0f));
            }
        }
    }
}
