/*
 * A row of the more-info ladder showing an ordinal place, the points and the name of a player,
 * plus the shared profile picture.
 */
using UnityEngine;
using Engine;

public class TournamentStandingCard : TournamentCardBase
{
    public tk2dTextMesh RankValue;
    public tk2dTextMesh PointsValue;
    public tk2dTextMesh NameText;

    public void SetInfo(TournamentPlayer player, int rank, int points)
    {
        RankValue.text = (rank + 1).Ordinal();
        PointsValue.text = string.Format("{0:#,###0}", points) + " Points";
        NameText.text = player.Name;

        SetupProfilePic(player);
    }
}
