/*
 * A profile marker that slides along a vertical rank bar. UpdateInfo moves it over 0.2 s to a
 * height derived from the rank, and then SetInfo refreshes the rank text, tier icon and picture.
 */
using UnityEngine;
using Engine;

public class TournamentPlayerPick : TournamentCardBase
{
    public GameObject Card;
    public tk2dTextMesh RankValue;
    public tk2dSprite RankIcon;

    /// <summary>
    /// Bar heights in local units: the top of the bar, the bottom of the orange band, the bottom of
    /// the blue band, and the bottom of the bar.
    /// </summary>
    float topY = 106.5f;
    float bottomOrangeBarY = 66f;
    float bottomBlueBarY = -23f;
    float bottomY = -152f;

    protected void SetInfo(TournamentPlayer player, int rank, bool hasSpun)
    {
        RankValue.text = hasSpun ? (rank + 1).ToString() : "-";

        if (rank == 0) RankIcon.SetSprite("Rank-Gold");
        else if (rank == 1) RankIcon.SetSprite("Rank-Silver");
        else if (rank == 2) RankIcon.SetSprite("Rank-Red");
        else if (rank < 20) RankIcon.SetSprite("Rank-Yellow");
        else if (rank < 50) RankIcon.SetSprite("Rank-Blue");
        else RankIcon.SetSprite("Rank-Black");
        RankIcon.gameObject.SetActive(hasSpun);

        SetupProfilePic(player);
    }

    public void UpdateInfo(TournamentPlayer player, int rank, bool hasSpun)
    {
        Vector3 pos = Card.transform.localPosition;
        if (!hasSpun)
        {
            pos.y = bottomY;
        }
        else if (rank < 20)
        {
            // Ranks 0 to 19 span the orange band from the top down: rank 0 sits at 106.5 and rank
            // 10 at 86.25.
            pos.y = Mathf.Lerp(bottomOrangeBarY, topY, 1f - (((float)rank) / 20f));
        }
        else if (rank < 50)
        {
            pos.y = Mathf.Lerp(bottomBlueBarY, bottomOrangeBarY, 1f - (((float)rank - 20f) / 30f));
        }
        else
        {
            // Ranks 50 to 99 fill the lowest band; Mathf.Lerp clamps its factor, so rank 100 and
            // above stay at the bottom.
            pos.y = Mathf.Lerp(bottomY, bottomBlueBarY, 1f - (((float)rank - 50f) / 50f));
        }
        Holoville.HOTween.HOTween.To(Card.transform, 0.2f, new Holoville.HOTween.TweenParms().Prop("localPosition", pos).OnComplete(
            delegate(Holoville.HOTween.TweenEvent t)
            {
                SetInfo(player, rank, hasSpun);
            }));
    }
}
