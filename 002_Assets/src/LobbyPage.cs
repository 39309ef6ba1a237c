/*
 * Lays out one lobby page as a grid of machine cards from a layout config. Card objects for every
 * size are created once and reused. Populating walks the columns, gets each column's card size
 * from the config and looks up bundle descriptions by machine name. It then activates only the
 * card group of that size in that column and hides the others. Cards that receive a bundle are
 * recorded by cell for the periodic shine, and their clicks are passed on through OnCardClick.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LobbyPage : MonoBehaviour
{
    public float SingleCardWidth;
    public float SingleCardHeight;
    public Transform CardParent;
    public LobbyCard SingleCardPrefab;
    public LobbyCard TallCardPrefab;
    public LobbyCard BigCardPrefab;

    /// <summary>
    /// Indexed row-major as column + row * CellsOnX; filled by SetCard and read by ShineRandom.
    /// </summary>
    LobbyCard[] EnabledCards = new LobbyCard[LobbyLayoutConfig.CellCount];

    public Action<LobbyCard> OnCardClick { get; set; }
    LobbyLayoutConfig Config { get; set; }
    LobbyCard[] Cards1x1 { get; set; }
    LobbyCard[] Cards1x2 { get; set; }
    LobbyCard[] Cards2x2 { get; set; }

    int NextShineCardIndex { get; set; }

    // Cards whose OnClick is already passed on to OnCardClick.
    HashSet<LobbyCard> ClickWiredCards = new HashSet<LobbyCard>();

    void Start()
    {
        // A random start, so pages don't shine the same cell in step.
        NextShineCardIndex = UnityEngine.Random.Range(0, LobbyLayoutConfig.CellCount);
    }

    public void ShineRandom()
    {
        if (EnabledCards == null)
        {
            return;
        }

        // Steps the index by a fixed stride, wrapping at CellCount; when no card is recorded in
        // the chosen cell, nothing shines on this call.
        NextShineCardIndex = (NextShineCardIndex + 811) % LobbyLayoutConfig.CellCount;
        if (EnabledCards[NextShineCardIndex] != null)
        {
            EnabledCards[NextShineCardIndex].Shine();
            return;
        }
    }

    public void Populate(LobbyLayoutConfig layoutConfig)
    {
        Config = layoutConfig;
        TryBuildCards();
        Array.Clear(EnabledCards, 0, EnabledCards.Length);

        for (int column = 0; column < LobbyLayoutConfig.CellsOnX; column++)
        {
            CardSize size = Config.GetSizeForColumn(column);

            var bundles = UserManager.Instance.User.LastBundleConfig.Bundles;
            List<BundleDescription> cards = new List<BundleDescription>();
            // Rows whose machine name has no matching bundle are logged and skipped, so later rows
            // move up: if row 0 is unknown and row 1 is found, row 1's bundle lands in the row 0
            // card.
            for (int row = 0; row < LobbyLayoutConfig.CellsOnY; row++)
            {
                var machine = Config.GetMachine(column, row);
                if (!String.IsNullOrEmpty(machine))
                {
                    var bundle = bundles.FirstOrDefault(b => b.Name == machine);
                    if (bundle == null)
                    {
                        Debug.LogError("Couldnt find bundle for name: " + machine);
                        continue;
                    }
                    cards.Add(bundle);
                }
            }

            SetCard(column, size, cards.ToArray());

            if (size == CardSize.Big)
            {
                // Big cards span two columns, so skip the next one
                SetCard(column + 1, CardSize.Empty, null);
                // The None call has already hidden every card group in the spanned column, and
                // this increment plus the loop's own step moves on two columns.
                column++;
            }
        }
    }

    void TryBuildCards()
    {
        // Cards are built on the first Populate only and reused by later calls.
        if (Cards1x1 != null)
        {
            return;
        }

        var halfWidth = SingleCardWidth / 2;
        var halfHeight = SingleCardHeight / 2;

        Cards1x1 = new LobbyCard[LobbyLayoutConfig.CellCount];
        for (int i = 0; i < LobbyLayoutConfig.CellCount; i++)
        {
            int column = i % LobbyLayoutConfig.CellsOnX;
            int row = i / LobbyLayoutConfig.CellsOnX;

            var card = Instantiate(SingleCardPrefab);
            card.transform.parent = CardParent;
            // With cards 100 wide and 120 high, i = CellsOnX + 2 is column 2, row 1, placed at
            // (200, -120).
            card.transform.localPosition = new Vector3(column * SingleCardWidth, row * -SingleCardHeight);
            Cards1x1[i] = card;
        }

        Cards1x2 = new LobbyCard[LobbyLayoutConfig.CellsOnX];
        for (int i = 0; i < LobbyLayoutConfig.CellsOnX; i++)
        {
            var card = Instantiate(TallCardPrefab);
            card.transform.parent = CardParent;
            // One tall card per column, centred half a card height down, between the two rows.
            card.transform.localPosition = new Vector3(i * SingleCardWidth, -halfHeight);
            Cards1x2[i] = card;
        }

        Cards2x2 = new LobbyCard[3];
        for (int i = 0; i < Cards2x2.Length; i++)
        {
            var card = Instantiate(BigCardPrefab);
            card.transform.parent = CardParent;
            // Each big card is offset half a card width so it straddles columns i and i + 1; with
            // width 100 and height 120 the second one sits at (150, -60).
            card.transform.localPosition = new Vector3(i * SingleCardWidth + halfWidth, -halfHeight);
            Cards2x2[i] = card;
        }
    }

    CardSize GetSizeForColumn(int column)
    {
        string machine = Config.GetMachine(column, 0);
        string nextMachine = Config.GetMachine(column + 1, 0);
        string lowerMachine = Config.GetMachine(column, 1);

        // None
        if (String.IsNullOrEmpty(machine))
        {
            return CardSize.Empty;
        }

        // All match (2x2)
        if (machine == nextMachine && machine == lowerMachine)
        {
            return CardSize.Big;
        }

        // Split cross (1x2)
        if (machine == lowerMachine && machine != LobbyCard.ComingSoonCard)
        {
            return CardSize.Tall;
        }

        // 1x1
        return CardSize.Single;
    }

    void SetCard(int column, CardSize size, BundleDescription[] bundles)
    {
        // Stays empty for None, so nothing is populated in that column.
        LobbyCard[] activeCardGroup = new LobbyCard[] { };

        switch (size)
        {
            case CardSize.Single: activeCardGroup = Cards1x1; break;
            case CardSize.Tall: activeCardGroup = Cards1x2; break;
            case CardSize.Big: activeCardGroup = Cards2x2; break;
        }

        for (int row = 0; row < LobbyLayoutConfig.CellsOnY; row++)
        {
            // Row-major cell index; the tall and big arrays are shorter than the grid, so their
            // length checks let through only row 0 indices below their length, such as columns 0
            // to 2 for the three big cards.
            int index = column + row * LobbyLayoutConfig.CellsOnX;

            if (index < Cards1x1.Length)
            {
                // Each group's card in this cell is shown only when the column's size matches, so
                // changing a column's size hides the other groups.
                Cards1x1[index].gameObject.SetActive(size == CardSize.Single);
            }

            if (index < Cards1x2.Length)
            {
                Cards1x2[index].gameObject.SetActive(size == CardSize.Tall);
            }

            if (index < Cards2x2.Length)
            {
                Cards2x2[index].gameObject.SetActive(size == CardSize.Big);
            }

            if (activeCardGroup != null && bundles != null && index < activeCardGroup.Length)
            {
                BundleDescription desc = null;
                // With fewer bundles than rows, desc stays null for the remaining rows, and that
                // null is passed to Populate.
                if (row >= 0 && row < bundles.Length)
                {
                    desc = bundles[row];
                }
                activeCardGroup[index].Populate(desc);
                // The lambda captures index, which is declared inside the loop body, so each
                // handler passes on its own card.
                if (ClickWiredCards.Add(activeCardGroup[index]))
                {
                    activeCardGroup[index].OnClick += (b) => 
                    {
                        if (OnCardClick != null)
                        {
                            OnCardClick(activeCardGroup[index]);
                        }
                    };
                }

                // Only cards that were populated are recorded for shining.
                EnabledCards[column + row * LobbyLayoutConfig.CellsOnX] = activeCardGroup[index];
            }
        }
    }
}
