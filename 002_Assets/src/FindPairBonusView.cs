/*
 * Runs a pick-a-tile bonus round. Start loads a config chosen by experiment cohort, builds the
 * bonus and state machines, and routes each tile click to Picked. InitWinnings must supply the
 * result queues before any pick is accepted. Each pick dequeues the next winning result, shows it
 * with a white-flash tween that blocks further picks until it ends, and remembers an earlier pick
 * whose count equals the final result's. When the queue empties, CompletionAnimation pulses that
 * pair, fills the untouched tiles from the non-winning queue, shows the win dialog and raises
 * OnComplete. Reset then destroys every spawned result.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Engine;

using Holoville.HOTween;

using System.IO;

public class FindPairBonusView : BonusView, IBonusView
{
    public tk2dUIItem[] Items;

    public tk2dTextMesh WinningText;
    public GameObject ResultPrefab;

    private FindPairConfig Config;
    private FindPairBonusMachine Machine;

    public float RewardScale;

    /// <summary>
    /// Amount shown in WinningText; Picked adds only the final pick's count to it.
    /// </summary>
    double WinSoFar;

    /// <summary>
    /// Every result object spawned by Picked and DisplayHidden, so Reset can destroy them; Reset
    /// sets it to null and InitWinnings builds a new list.
    /// </summary>
    List<GameObject> TempAssets;

    /// <summary>
    /// Set by CompletionAnimation so no further pick is taken, even after the flash tween's
    /// completion sets ready back to true.
    /// </summary>
    bool done;

    /// <summary>
    /// Materials of the newest result, written by the FlashAmount setter, so they must be assigned
    /// before FlashAmount is first set.
    /// </summary>
    private Material curFadeMat;
    private Material curFadeTextMat;

    private event System.Action _OnComplete;
    /// <summary>
    /// Subscribers are combined into _OnComplete, which RaiseComplete calls at the end of
    /// CompletionAnimation.
    /// </summary>
    public event System.Action OnComplete
    {
        add { _OnComplete = (System.Action)System.Delegate.Combine(_OnComplete, value); }
        remove { _OnComplete = (System.Action)System.Delegate.Remove(_OnComplete, value); }
    }

    void Start()
    {
        TextAsset configData;
        // Cohorts 1 and 3 load the config named with a "_b" suffix and every other cohort loads
        // the plain name; a loaded bundle is used when present, Resources otherwise.
        int cohort = UserManager.Instance.GetExperiment("E3");
        switch (cohort)
        {
            case 1:
            case 3:
                if (SlotLoader.LatestLoader != null)
                {
                    configData = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName + "_b") as TextAsset;
                }
                else
                {
                    configData = Resources.Load(ConfigName + "_b") as TextAsset;
                }
                break;
            default:
                if (SlotLoader.LatestLoader != null)
                {
                    configData = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName) as TextAsset;
                }
                else
                {
                    configData = Resources.Load(ConfigName) as TextAsset;
                }
                break;
        }
        Stream stream = new MemoryStream(configData.bytes);
        Config = new FindPairConfig(stream);
        Machine = new FindPairBonusMachine(Config);
        StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

        foreach (tk2dUIItem uiItem in Items)
        {
            tk2dUIItem temp = uiItem;//need to copy the value
            // Each handler closes over its own copy, so the click passes the tile that was
            // actually clicked.
            uiItem.OnClick += (() => { Picked(temp); });
        }
    }

    private Queue<GraphicAndResource> Winnings;
    private Queue<GraphicAndResource> NonWinnings;

    List<GameObject> FailImages;

    /// <summary>
    /// False by default, so clicks are ignored until InitWinnings runs; Picked clears it and the
    /// flash tween sets it again.
    /// </summary>
    bool ready;
    /// <summary>
    /// Must run before picks: it supplies the queues Picked and DisplayHidden dequeue from, creates
    /// TempAssets and opens the pick gate.
    /// </summary>
    public void InitWinnings(Queue<GraphicAndResource> winnings, Queue<GraphicAndResource> nonWinnings)
    {
        FailImages = new List<GameObject>();

        Winnings = winnings;
        NonWinnings = nonWinnings;
        done = false;
        ready = true;

        foreach (tk2dUIItem i in Items)
        {
            i.gameObject.SetActive(true);
        }

        TempAssets = new List<GameObject>();
        WinSoFar = 0;
        WinningText.text = string.Empty;
        WinningText.Commit();
    }

    /// <summary>
    /// Result object of an earlier pick whose count equals the last queued winning result;
    /// CompletionAnimation pulses it together with the final pick.
    /// </summary>
    private GameObject firstMatch;

    private void Picked(tk2dUIItem item)
    {
        if (ready && !done)
        {
            ready = false;
            GraphicAndResource gar = Winnings.Dequeue();

            GameObject c = Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            // Placed under the tile's parent at the tile's position, one unit further along z.
            c.transform.parent = item.transform.parent;
            c.transform.localPosition = new Vector3(item.transform.localPosition.x,
                item.transform.localPosition.y,
                item.transform.localPosition.z + 1);
            TempAssets.Add(c);

            // Only a result named "Credits" gets its count text, its sprite and the coin sound.
            if (gar.Name == "Credits")
            {
                c.GetComponentInChildren<tk2dTextMesh>().text = gar.Count.ToString();
                c.GetComponentInChildren<tk2dSprite>().SetSprite(gar.Graphic);

                SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1, 0);
            }

            c.GetComponentInChildren<tk2dTextMesh>().Commit();

            c.transform.localScale = new Vector3(RewardScale, RewardScale, RewardScale);

            curFadeMat = c.GetComponentInChildren<tk2dSprite>().GetComponent<Renderer>().material;
            curFadeTextMat = c.GetComponentInChildren<tk2dTextMesh>().GetComponent<Renderer>().material;
            curFadeMat.shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
            curFadeTextMat.shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");

            item.gameObject.SetActive(false);

            // Starts the flash fully white; HOTween then drives the FlashAmount property to 0 over
            // half a second, and its completion reopens the pick gate.
            FlashAmount = 1;
            HOTween.To(this, .5f, new TweenParms().Prop("FlashAmount", 0f).OnComplete(() =>
                {
                    ready = true;
                }));

            // An empty queue means this was the last pick, so the total is updated and the ending
            // begins.
            if (Winnings.Count == 0)
            {
                WinSoFar += gar.Count;
                WinningText.text = Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.OptionalDecimals);
                WinningText.Commit();
                // For this config, specific final graphics each set a quest resource to 1.
                if (Config.Name == "ChineseGarden")
                {
                    if (gar.Graphic == "koi_1")
                    {
                        UserManager.Instance.SetQuestResource("ChineseGarden_Bonus_Gold",1);
                    }
                    if (gar.Graphic == "koi_4")
                    {
                        UserManager.Instance.SetQuestResource("ChineseGarden_Bonus_Spotted", 1);
                    }
                    if (gar.Graphic == "koi_5")
                    {
                        UserManager.Instance.SetQuestResource("ChineseGarden_Bonus_Red", 1);
                    }
                }
                StartCoroutine(CompletionAnimation(firstMatch, c));
            }
            else
            {
                // The array's last element is the final winning result. Example: counts 50, 100,
                // 50 queued; the first pick (50) matches the final 50 and is kept, the second
                // (100) is not, and the third empties the queue.
                if (Winnings.ToArray()[Winnings.Count - 1].Count == gar.Count)
                {
                    firstMatch = c;
                }
            }
        }
    }

    /// <summary>
    /// Written by HOTween during the flash; each set pushes the value to both materials' "_Amount".
    /// </summary>
    float flashAmount = 1;
    public float FlashAmount
    {
        get { return flashAmount; }
        set
        {
            flashAmount = value;
            curFadeMat.SetFloat("_Amount", value);
            curFadeTextMat.SetFloat("_Amount", value);
        }
    }

    /// <summary>
    /// Each tile still active is hidden and, while NonWinnings lasts, replaced by a
    /// half-transparent non-winning result; once the queue runs out, the rest are only hidden.
    /// </summary>
    void DisplayHidden()
    {
        foreach (tk2dUIItem item in Items)
        {
            if (item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(false);
                if (NonWinnings.Count > 0)
                {
                    GraphicAndResource gar = NonWinnings.Dequeue();
                    GameObject c = Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    c.transform.parent = item.transform.parent;
                    c.transform.localPosition = new Vector3(item.transform.localPosition.x,
                        item.transform.localPosition.y,
                        item.transform.localPosition.z + 1);
                    TempAssets.Add(c);
                    c.GetComponentInChildren<tk2dTextMesh>().text = gar.Count.ToString();
                    c.GetComponentInChildren<tk2dSprite>().SetSprite(gar.Graphic);
                    c.GetComponentInChildren<tk2dSprite>().color = new Color(1, 1, 1, .5f);
                    c.GetComponentInChildren<tk2dTextMesh>().Commit();
                }
            }
        }
    }

    /// <summary>
    /// Timeline: 1 s pause, both matched results pulse to 1.2 scale, the hidden tiles are revealed,
    /// 3 s later the pulses stop and the dialog shows WinSoFar, then 3 s later the scales are
    /// restored and OnComplete is raised.
    /// </summary>
    IEnumerator CompletionAnimation(GameObject first, GameObject second)
    {
        done = true;
        ready = false;
        yield return new WaitForSeconds(1f);
        Tweener matchLoop = HOTween.To(first.transform, 1f, 
            new TweenParms()
                .Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
                .Loops(-1));
        matchLoop.loopType = LoopType.Yoyo;

        Tweener match2Loop = HOTween.To(second.transform, 1f, 
            new TweenParms()
                .Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
                .Loops(-1));
        match2Loop.loopType = LoopType.Yoyo;

        DisplayHidden();

        yield return new WaitForSeconds(3f);
        matchLoop.Kill();
        match2Loop.Kill();
        
        GameLogic.DisplayFreeSpinDialog(WinSoFar);

        yield return new WaitForSeconds(3f);

        // Scales are restored because killing the looped tweens leaves them wherever they stopped.
        first.transform.localScale = Vector3.one;
        second.transform.localScale = Vector3.one;

        RaiseComplete();
        yield return null;
    }

    /// <summary>
    /// Tiles are reactivated and their sprite color set back to white.
    /// </summary>
    public void Reset()
    {
        if (TempAssets != null)
        { 
            TempAssets.ForEach(t => Destroy(t));
            TempAssets = null;
        }
        foreach (tk2dUIItem item in Items)
        {
            item.GetComponent<tk2dSprite>().color = Color.white;
            item.gameObject.SetActive(true);
        }
        WinningText.text = string.Empty;
        WinningText.Commit();
    }

    /// <summary>
    /// The null check covers the case with no subscribers.
    /// </summary>
    private void RaiseComplete()
    {
        if (_OnComplete != null)
        {
            _OnComplete();
        }
    }
}
