/*
 * Runs the Pachinko bonus round, in which the player taps the board to drop balls, a peg can give
 * a ball a multiplier, and each bucket a ball lands in turns into a reward from the machine. Start
 * loads a config, choosing the variant by the user's experiment group, builds the
 * PachinkoBonusMachine and BonusStateMachine, and marks one random peg as a 2x multiplier. Init
 * must follow: it sets the bet and ball count and sets ready, and DropBall does nothing until
 * ready is true. Balls report back through PegHit and BucketHit, which keep running credit and exp
 * totals, tween the displayed values and raise OnReward. The round ends when the last ball leaves
 * play, or 20 seconds after the last drop, and CompletionAnimation then shows the winnings and
 * raises OnComplete.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

/*
 * Bonus game view for Pachinko
 */
public class PachinkoBonusView : BonusView, IBonusView, IPachinkoBonusView, IView
{
    /// <summary>
    /// Raised once for each bucket landing and once for each expired ball, carrying the reward the
    /// machine computed.
    /// </summary>
    public event System.Action<PachinkoReward> OnReward;
    public event System.Action OnComplete;

    public PachinkoBall BallPrefab;
    public List<PachinkoBucket> Buckets;

    public tk2dTextMesh BallText;
    public tk2dTextMesh ExpText;
    public tk2dTextMesh CreditsText;

    public List<PachinkoPeg> Pegs;

    public GameObject TutorialPane;

    /// <summary>
    /// Both are built in Start, and Machine is asked for every reward, including the bucket
    /// previews in Init.
    /// </summary>
    protected PachinkoConfig Config;
    protected PachinkoBonusMachine Machine;

    /// <summary>
    /// Balls still falling: DropBall adds them, RemoveBall takes them out, and EndOfGameExpiration
    /// empties the list.
    /// </summary>
    private List<PachinkoBall> BallsInPlay;
    private double betAmount;
    private int ballsRemaining;
    /// <summary>
    /// True totals. The display fields below trail these while a tween runs.
    /// </summary>
    private double creditsWon;
    private double expWon;
    /// <summary>
    /// Set by Init and cleared by Reset, so no ball drops between a Reset and the next Init.
    /// </summary>
    private bool ready;

    /// <summary>
    /// Kept so that a new reward can kill a tween that is still running before starting one to the
    /// new total, leaving only one tween writing the property.
    /// </summary>
    private Tweener creditTween;
    private Tweener expTween;

    /// <summary>
    /// HOTween animates this property by its name string "CreditWinnings", so the setter runs on
    /// every tween step to refresh the text; renaming it breaks the tweens.
    /// </summary>
    public double CreditWinnings
    {
        get
        {
            return displayCreditsWon;
        }

        set
        {
            displayCreditsWon = value;
            CreditsText.text = Util.CreditFormat(value, true, true, Util.DecimalFormat.OptionalDecimals);
            CreditsText.Commit();
        }
    }

    public double ExpWinnings
    {
        get
        {
            return displayExpWon;
        }

        set
        {
            displayExpWon = value;
            ExpText.text = Util.CreditFormat(value, true, true, Util.DecimalFormat.OptionalDecimals);
            ExpText.Commit();
        }
    }

    private double displayCreditsWon = 0;

    private double displayExpWon = 0;

    /// <summary>
    /// Reset runs before the config is loaded, so until Init is called the view holds a bet of 1
    /// and 10 balls and is not ready.
    /// </summary>
    void Start()
    {
        BallsInPlay = new List<PachinkoBall>();
        Pegs = new List<PachinkoPeg>();
        Pegs.AddRange(FindObjectsOfType<PachinkoPeg>());
        betAmount = 1;
        Reset();

        // load the config
        TextAsset configAsset;
        // Groups 1 and 3 get the config named ConfigName plus "_b", and every other group gets the
        // base name; each is read from the latest loader's bundle when one exists, otherwise from
        // Resources.
        int experimentGroup = UserManager.Instance.GetExperiment("E3");
        if (experimentGroup == 1 || experimentGroup == 3)
        {
            if (SlotLoader.LatestLoader != null)
            {
                configAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName + "_b") as TextAsset;
            }
            else
            {
                configAsset = Resources.Load(ConfigName + "_b") as TextAsset;
            }
        }
        else
        {
            if (SlotLoader.LatestLoader != null)
            {
                configAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName) as TextAsset;
            }
            else
            {
                configAsset = Resources.Load(ConfigName) as TextAsset;
            }
        }
        // The asset must exist under the chosen name, because its bytes are read here without a
        // check.
        Stream configStream = new System.IO.MemoryStream(configAsset.bytes);
        Config = new PachinkoConfig(configStream);
        Machine = new PachinkoBonusMachine(Config);
        StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

        // This must come after Pegs is filled above; the scene search replaces any pegs assigned
        // in the inspector.
        SetRandomPegMultiplier();
    }

    private void SetRandomPegMultiplier()
    {
        // The integer Random.Range excludes its upper bound, so with 12 pegs it picks an index
        // from 0 to 11.
        Pegs[Random.Range(0, Pegs.Count)].SetMultiplierValue(2);
    }

    void Update()
    {
        // A drop happens on release, either a touch that ended or was canceled or a left mouse
        // button up; if both occur in one frame, the mouse position wins.
        bool shouldDrop = false;
        Vector2 clickPos = Vector2.zero;

        // check for touches
        if (Input.touches.Length > 0)
        {
            Touch mt = Input.touches[0];
            shouldDrop = (mt.phase == TouchPhase.Ended) || (mt.phase == TouchPhase.Canceled);
            clickPos = mt.position;
        }

        // check for mouse down
        if (Input.GetMouseButtonUp(0))
        {
            clickPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            shouldDrop = true;
        }

        // if it's time to drop a ball, then preform raycast
        if (shouldDrop)
        {
            Ray r = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(clickPos);
            RaycastHit ht;

            // calc the raycast for any points in the viewart
            if (!Physics.Raycast(r, out ht, float.PositiveInfinity))
            {
                return;
            }

            // ignore if we hit an object on any layer other than the drop area
            if (ht.collider.gameObject.layer != (int)LayerNames.Touch)
            {
                return;
            }

            DropBall(ht.point);
        }
    }

    public void UpdateBallText()
    {
        BallText.text = ballsRemaining.ToString();
        BallText.Commit();
    }

    /// <summary>
    /// A tap while the tutorial is visible only hides it and drops no ball. After that, each ball
    /// spawns at the hit point's x and z with y fixed at 600.
    /// </summary>
    public void DropBall(Vector3 clickPos)
    {
        if (TutorialPane.activeInHierarchy)
        {
            TutorialPane.SetActive(false);
            return;
        }
        if (ballsRemaining > 0 && ready)
        {
            PachinkoBall nballs = Instantiate(BallPrefab, new Vector3(clickPos.x, 600, clickPos.z), Quaternion.identity) as PachinkoBall;
            nballs.View = this;
            ballsRemaining--;
            BallsInPlay.Add(nballs);
            UpdateBallText();

            // start the timeout to expire balls randomly
            if (ballsRemaining <= 0)
            {
                StartCoroutine("EndOfGameExpiration");
            }
        }
    }

    // something was hit, make the peg flash and make a sound if it was a multiplier hit
    public void PegHit(PachinkoBall ball, PachinkoPeg peg)
    {
        var sounds = peg.gameObject.GetComponent<PachinkoHitSound>();

        // multiplier peg
        if (peg.Multiplier > 1 && ball.Multiplier <= 1)
        {
            ball.setMultiplier(peg.Multiplier);
            peg.SetMultiplierValue(1);
            SetRandomPegMultiplier();

            peg.Hit(true);

            if (sounds != null)
            {
                sounds.Hit(true);
            }

            return;
        }

        // standard peg hit
        peg.Hit(false);
        if (sounds != null)
        {
            sounds.Hit(false);
        }
    }

    // a ball landed in a bucket
    public void BucketHit(PachinkoBall ball, PachinkoBucketArea bucket)
    {
        // The reward depends on the bet, the ball's multiplier and the bucket's name.
        PachinkoReward landing = Machine.LandInBucket(betAmount, ball.Multiplier, bucket.BucketName, UserManager.Instance.User);

        bool bigWin = false;
        if (bucket.BucketName == "BigWin")
        {
            bigWin = true;
        }

        bucket.Bucket.Hit(bigWin, landing.Reward.Name, ball.Multiplier > 1);
        // The BigWin bucket plays the large doober burst and is then hidden for the rest of the
        // round; Reset shows it again.
        if (bucket.BucketName == "BigWin")
        {
            bucket.Bucket.gameObject.SetActive(false);
        }

        var sounds = bucket.gameObject.GetComponent<PachinkoHitSound>();
        if (sounds != null)
        {
            sounds.Hit();
        }

        // This may start CompletionAnimation, but that coroutine waits 3 seconds first, so the
        // total updated below in this frame is already counted when the dialog reads creditsWon.
        RemoveBall(ball);

        // Any reward name other than "Credits" is counted as exp.
        if (landing.Reward.Name == "Credits")
        {
            creditsWon += landing.Reward.Count;
            if (creditTween != null)
            {
                creditTween.Kill();
            }
            // Counts up from the current display value after a 1-second delay and over 1 second.
            // For example, with 40 shown and a 10-credit landing, the text runs from 40 to 50.
            creditTween = HOTween.To(this, 1.0f, new TweenParms().Prop("CreditWinnings", new PlugDouble(creditsWon)).Delay(1.0f));
        }
        else
        {
            expWon += landing.Reward.Count;
            if (expTween != null)
            {
                expTween.Kill();
            }
            expTween = HOTween.To(this, 1.0f, new TweenParms().Prop("ExpWinnings", new PlugDouble(expWon)).Delay(1.0f));
        }

        ball.FireText("+" + Util.CreditFormat(landing.Reward.Count, true, true, Util.DecimalFormat.OptionalDecimals) + " " + landing.Reward.Name);

        if (OnReward != null)
        {
            OnReward(landing);
        }
    }

    /// <summary>
    /// The round is over once no balls are left to drop and none are in play. Stopping the timer
    /// keeps it from starting a second completion.
    /// </summary>
    void RemoveBall(PachinkoBall ball)
    {
        BallsInPlay.Remove(ball);
        if (ballsRemaining <= 0 && BallsInPlay.Count <= 0)
        {
            StopCoroutine("EndOfGameExpiration");
            // the game is over, show the winnings
            StartCoroutine(CompletionAnimation());
        }
        Destroy(ball.gameObject);
    }

    // this function expires a ball off the screen and gives a small addition to the winnings
    void ExpireBall(PachinkoBall ball)
    {
        PachinkoReward expireReward = Machine.BallExpire(betAmount, ball.Multiplier);
        creditsWon += expireReward.Reward.Count;
        if (creditTween != null)
        {
            creditTween.Kill();
        }
        creditTween = HOTween.To(this, 1.0f, new TweenParms().Prop("CreditWinnings", new PlugDouble(creditsWon)));

        ball.Expire();

        if (OnReward != null)
        {
            OnReward(expireReward);
        }
        Destroy(ball.gameObject);
    }

    // expire all left over balls if it takes too long to get the balls to bucket
    IEnumerator EndOfGameExpiration()
    {
        // Runs only if not stopped first by RemoveBall, which happens when every ball has landed.
        yield return new WaitForSeconds(20.0f);

        // expire any balls still in play
        if (BallsInPlay.Count > 0)
        {
            foreach (PachinkoBall b in BallsInPlay)
            {
                ExpireBall(b);
            }
        }
        // Cleared after the loop, because a list can't be changed while a foreach runs over it.
        BallsInPlay.Clear();

        StartCoroutine(CompletionAnimation());
    }

    /// <summary>
    /// Waits 3 seconds, shows the dialog with the credit total only, waits 3 more seconds, then
    /// raises OnComplete.
    /// </summary>
    protected virtual IEnumerator CompletionAnimation()
    {
        yield return new WaitForSeconds(3.0f);

        GameLogic.DisplayFreeSpinDialog(creditsWon);

        yield return new WaitForSeconds(3.0f);

        RaiseComplete();
        yield return null;
    }

    /// <summary>
    /// Restores the default of 10 balls, clears the totals and their displays, and hides every
    /// bucket's value through SetValue(null). It also shows the tutorial and leaves the view
    /// unready until Init.
    /// </summary>
    public virtual void Reset()
    {
        ballsRemaining = 10;
        UpdateBallText();
        creditsWon = 0;
        expWon = 0;
        CreditWinnings = 0;
        ExpWinnings = 0;
        foreach (PachinkoBucket b in Buckets)
        {
            b.gameObject.SetActive(true);
            b.SetValue(null);
        }

        TutorialPane.SetActive(true);

        ready = false;
    }

    /// <summary>
    /// Each bucket previews what it pays by asking the machine for a landing with multiplier 1; the
    /// bucket name comes from the PachinkoBucketArea among its children.
    /// </summary>
    public void Init(double curBetAmount, int ballCount)
    {
        betAmount = curBetAmount;
        ballsRemaining = ballCount;
        UpdateBallText();
        foreach (PachinkoBucket b in Buckets)
        {
            b.SetValue(Machine.LandInBucket(betAmount, 1, b.GetComponentInChildren<PachinkoBucketArea>().BucketName, UserManager.Instance.User).Reward);
        }
        ready = true;
    }

    protected void RaiseComplete()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
