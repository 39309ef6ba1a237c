/*
 * A tournament leaderboard row that shows a rank, a tier icon, points and a profile picture, with
 * a purple background for the user. SetInfo applies the values at once. UpdateInfo flips the card
 * instead: after a delay it squashes the height to zero, swaps in the new values and grows the
 * card back, and the Animating flag marks that flip as in progress.
 */
using UnityEngine;
using Engine;
using Holoville.HOTween;

public class TournamentPlayerCard : TournamentCardBase
{
    public GameObject Card;
    public tk2dTextMesh RankValue;
    public tk2dSprite RankIcon;
    public tk2dTextMesh PointsValue;
    public tk2dTextMesh WinToRankText;
    public tk2dSlicedSprite BG;

    /// <summary>
    /// The squashed and full scales used by the flip.
    /// </summary>
    Vector3 Scale1 = new Vector3(1, 0, 1);
    Vector3 Scale2 = new Vector3(1, 1, 1);

    public bool Animating
    {
        get;
        private set;
    }

    public void SetInfo(TournamentPlayer player, int rank, int points, bool isPlayer, bool hasSpun)
    {
        Animating = false;
        // Restores full height in case a flip left the card squashed.
        if (Card.transform.localScale.y != 1f)
        {
            Card.transform.localScale = Scale2;
        }

        SetInfoInternal(player, rank, points, isPlayer, hasSpun);
    }

    private void SetInfoInternal(TournamentPlayer player, int rank, int points, bool isPlayer, bool hasSpun)
    {
        RankValue.text = (rank + 1).ToString();
        PointsValue.text = string.Format("{0:#,###0}", points);

        BG.SetSprite(isPlayer ? "List-Item-Purple" : "List-Item-Black");

        // Rank is zero-based: 0 is gold, 1 silver, 2 red, 3 to 19 yellow, 20 to 49 blue, and 50 on
        // black.
        if (rank == 0) RankIcon.SetSprite("Rank-Gold");
        else if (rank == 1) RankIcon.SetSprite("Rank-Silver");
        else if (rank == 2) RankIcon.SetSprite("Rank-Red");
        else if (rank < 20) RankIcon.SetSprite("Rank-Yellow");
        else if (rank < 50) RankIcon.SetSprite("Rank-Blue");
        else RankIcon.SetSprite("Rank-Black");

        // The user's row shows the win-to-rank text instead of an icon until the user has spun.
        if (isPlayer && !hasSpun)
        {
            RankIcon.gameObject.SetActive(false);
            WinToRankText.gameObject.SetActive(true);
        }
        else
        {
            RankIcon.gameObject.SetActive(true);
            WinToRankText.gameObject.SetActive(false);
        }

        SetupProfilePic(player);
    }

    public void UpdateInfo(TournamentPlayer player, int rank, int points, bool isPlayer, bool hasSpun, float delay)
    {
        // Calls that arrive during a flip are dropped, not queued, so the card keeps the values
        // from the call that started the flip.
        if (Animating) return;
        Animating = true;

        Sequence seq = new Sequence(new SequenceParms().OnComplete(delegate()
        {
            SetInfoInternal(player, rank, points, isPlayer, hasSpun);
            HOTween.To(Card.transform, 0.25f, new TweenParms().Prop("localScale", Scale2).Ease(EaseType.EaseOutSine).OnComplete(delegate()
            {
                Animating = false;
            }));
        }));

        seq.AppendInterval(delay);
        seq.Append(HOTween.To(Card.transform, 0.25f, new TweenParms().Prop("localScale", Scale1).Ease(EaseType.EaseInSine)));

        seq.Play();
    }
}
