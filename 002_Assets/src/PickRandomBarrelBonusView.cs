/*
 * Runs a pick bonus in which the player taps moving barrels, each tap revealing the next result
 * from a queue of winnings. Awake records the barrels' starting world positions so that Reset can
 * put them back after they have moved. Picked dequeues the next result whatever barrel was tapped,
 * places a result object just behind that barrel, flashes the barrel and hides it, then allows the
 * next pick. When the queue runs out, CompletionAnimation shows WinSoFar and raises completion.
 * Sounds are looked up in the bundle, then the shared Audio folder, then the machine's folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class PickRandomBarrelBonusView : PickRandomBonusView
{
    public string[] WinningSpriteNames;

    private List<Vector3> startPositions;

    /// <summary>
    /// Reset matches positions to Items by index, so the order of Items must stay the same.
    /// </summary>
    void Awake()
    {
        startPositions = new List<Vector3>();
        foreach (var item in Items)
        {
            startPositions.Add(item.transform.position);
        }
    }

    /// <summary>
    /// Sets ready so that the first pick is accepted, and clears done from any earlier round.
    /// </summary>
    public override void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings)
    {
        FailImages = new List<GameObject>();
        Winnings = winnings;
        NonWinnings = nonWinnings;
        done = false;
        ready = true;

        foreach (var item in Items)
        {
            item.gameObject.SetActive(true);
        }

        TempAssets = new List<GameObject>();
        WinSoFar = 0;
        WinningText.text = "Winnings: 0";
        WinningText.Commit();
    }

    protected override void Picked(tk2dUIItem item)
    {
        if (ready && !done)
        {
            // Picks made during the 0.7-second flash are ignored until the sequence callback sets
            // ready again.
            ready = false;
            var r = Winnings.Dequeue();
            var resultObject = Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            // The result inherits the barrel's direction and sits one unit further back in z under
            // the same parent, so it moves with the barrel's row.
            resultObject.GetComponent<MovingBarrel>().LeftDirection = item.GetComponent<MovingBarrel>().LeftDirection;
            resultObject.transform.parent = item.transform.parent;
            resultObject.transform.localPosition = new Vector3(item.transform.localPosition.x, 
                item.transform.localPosition.y, item.transform.localPosition.z + 1);
            TempAssets.Add(resultObject);
            PlaySound("Bonus_Bullet");
            Color finisher;
            Color finish;
            // Credits add to WinSoFar, show a random winning sprite and flash green. EndBonus
            // shows the bomb and flashes red. Any other result flashes white and does not fade.
            if (r.Name == "Credits")
            {
                resultObject.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(r.Count, true, true, Util.DecimalFormat.OptionalDecimals);
                resultObject.GetComponentInChildren<tk2dSprite>().SetSprite(WinningSpriteNames[UnityEngine.Random.Range(0, WinningSpriteNames.Length)]);
                PlaySound("Bonus_Barrel");
                WinSoFar += r.Count;
                finisher = new Color(0, 1, 0);
                finish = new Color(0, 1, 0, 0);
            }
            else if (r.Name == "EndBonus")
            {
                resultObject.GetComponentInChildren<tk2dSprite>().SetSprite("wildwest_bonus_bomb");
                resultObject.GetComponentInChildren<tk2dTextMesh>().text = String.Empty;
                PlaySound("Bonus_Fail");
                FailImages.Add(resultObject);
                finisher = new Color(1, 0, 0);
                finish = new Color(1, 0, 0, 0);
            }
            else
            {
                finish = new Color(1, 1, 1);
                finisher = finish;
            }

            resultObject.GetComponentInChildren<tk2dTextMesh>().Commit();
            resultObject.transform.localScale = new Vector3(RewardScale, RewardScale, RewardScale);

            // Tweens to the full colour in 0.2 seconds, then to the same hue with zero alpha in
            // 0.5 seconds, then hides the barrel.
            Sequence hit = new Sequence();
            hit.Append(HOTween.To(item.GetComponent<tk2dSprite>(), 0.2f, new TweenParms().Prop("color", finisher)));
            hit.Append(HOTween.To(item.GetComponent<tk2dSprite>(), 0.5f, new TweenParms().Prop("color", finish)));
            hit.AppendCallback(() =>
                {
                    item.gameObject.SetActive(false);
                    ready = true;
                });
            hit.Play();

            WinningText.text = "Winnings: " + Util.CreditFormat(WinSoFar);
            WinningText.Commit();
            // Only the queue running out ends the round here. An EndBonus result alone doesn't end
            // it, so the last queued result is the one that starts completion.
            if (Winnings.Count == 0)
            {
                StartCoroutine(CompletionAnimation());
            }
            // Each pick in the Jungle config adds 1 to the quest resource.
            if (Config.Name == "Jungle")
            {
                UserManager.Instance.SetQuestResource("Jungle_Bonus_Pots", 1.0d);
            }
        }
    }

    // play a sound, preferring one from the downloadable content bundle first
    public float PlaySound(string sound, float vol = 1, float startOffset = 0.0f)
    {
        // from the bundle
        if (SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(sound))
        {
            return SlotsAudioManager.Instance.Play(
                SlotLoader.LatestLoader.Bundle.LoadAsset(sound) as AudioClip,
                vol,
                startOffset);
        }

        // from bonus game
        AudioClip a = Resources.Load("Audio/" + sound) as AudioClip;
        if (a == null)
        {
            // from machine
            a = Resources.Load(MachineName + "Audio/" + sound) as AudioClip;
        }

        if (a == null)
        {
            return 0;
        }

        return SlotsAudioManager.Instance.Play(a, vol, startOffset);
    }

    /// <summary>
    /// Sets done first so that no further pick is taken, then waits 4 seconds before the dialog and
    /// 3 more before raising completion.
    /// </summary>
    protected override IEnumerator CompletionAnimation()
    {
        done = true;
        ready = false;
        yield return new WaitForSeconds(1.0f);

        yield return new WaitForSeconds(3.0f);

        GameLogic.DisplayFreeSpinDialog(WinSoFar);

        yield return new WaitForSeconds(3.0f);

        RaiseComplete();
        yield return null;
    }

    /// <summary>
    /// Destroys every spawned result object and restores each barrel's colour, visibility and start
    /// position. WinSoFar is reset by InitWinnings, not here.
    /// </summary>
    public override void Reset()
    {
        if (TempAssets != null)
        {
            TempAssets.ForEach(t => Destroy(t));
            TempAssets = null;
        }

        int i = 0;
        foreach (var item in Items)
        {
            item.GetComponent<tk2dSprite>().color = Color.white;
            item.gameObject.SetActive(true);
            item.transform.position = startPositions[i];
            i++;
        }

        WinningText.text = "Winnings: 0";
        WinningText.Commit();
    }
}
