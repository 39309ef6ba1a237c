/*
 * Runs a double-or-nothing card gamble and keeps the per-player history that biases it.
 * DoubleOrNothingData holds the last six cards shown, separate rolling win records for colour
 * (double) and suit (quad) guesses, and a count of first-round attempts under the bet threshold.
 * DoubleOrNothingMachine decides the win or loss from a variant number, picks a card that matches
 * that outcome while preferring the suits seen least often, records it through AddHistory, and
 * returns the card with the new bet through an out parameter. Callers must pass the same data
 * object on each call so that the history carries over.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class DoubleOrNothingData
    {
        public List<DoubleOrNothingCard> History;
        public List<bool> DoubleWinHistory;
        public List<bool> QuadWinHistory;
        /// <summary>
        /// Counts rounds flagged belowThreshold. Double uses it to cap the forced first-round wins
        /// of variants 1 and 2 at three.
        /// </summary>
        public int TotalTries;

        public DoubleOrNothingData()
        {
            // Starts the history full with two spades, two clubs, one heart and one diamond, so
            // the first colour and suit choices lean toward red.
            History = new List<DoubleOrNothingCard>() { DoubleOrNothingCard.Spade, DoubleOrNothingCard.Club, DoubleOrNothingCard.Spade,
                                                        DoubleOrNothingCard.Heart, DoubleOrNothingCard.Diamond, DoubleOrNothingCard.Club };
            DoubleWinHistory = new List<bool>();
            QuadWinHistory = new List<bool>();
        }

        public void AddHistory(DoubleOrNothingCard card, bool winning, bool doubling, bool belowThreshold)
        {
            History.Add(card);
            // Keeps only the six most recent cards. The loop also trims a history that was
            // assigned longer from outside.
            while(History.Count > 6)
            {
                History.RemoveAt(0);
            }

            if(doubling)
            {
                DoubleWinHistory.Add(winning);
                // The record clears when it reaches 20 entries, so variant 3 works in blocks of 20
                // results and never sees 20 or more entries.
                if(DoubleWinHistory.Count >= 20)
                    DoubleWinHistory.Clear();
            }
            else
            {
                QuadWinHistory.Add(winning);
                if(QuadWinHistory.Count >= 20)
                    QuadWinHistory.Clear();
            }

            if(belowThreshold)
            {
                TotalTries++;
            }
        }
    }

    public class DoubleOrNothingMachine : BonusMachine
    {
        static Random RandSeed = new Random();

        Random Rand;

        public DoubleOrNothingMachine()
        {
            Rand = new Random(RandSeed.Next());
        }

        public DoubleOrNothingCard Double(DoubleOrNothingData userData, DoubleOrNothingColor selection, double betAmount, double spinBetAmount, bool first, int variant, out double newBetAmount)
        {
            // weird thing here where if spinBetAmount is zero, it is under the 50,000 and will give them a win for sure
            bool underThreshold = (spinBetAmount < 50000);

            bool win = false;
            if(variant == 1)
            {
                // Variants 1 and 2 force a win on a first round with a spin bet under 50,000 until
                // TotalTries reaches 3.
                if(first && underThreshold && userData.TotalTries < 3)
                {
                    win = true;
                }
                else
                {
                    win = Rand.NextDouble() < 0.50;
                }

            }
            else if(variant == 2)
            {
                if(first && underThreshold && userData.TotalTries < 3)
                {
                    win = true;
                }
                else
                {
                    // Variant 2 sets the win chance to 55% when the guessed colour is the one the
                    // history is short of, or when both colours are even, and to 45% otherwise.
                    bool state = LogicalColor(userData.History, selection);
                    
                    // win some more if you are logically going to
                    if(state)
                        win = Rand.NextDouble() < 0.55;
                    else
                        win = Rand.NextDouble() < 0.45;
                }
            }
            else if(variant == 3)
            {
                int wins, losses;
                CountWinLoss(userData.DoubleWinHistory, out wins, out losses);

                // The chance of a win is (10 - wins) / (20 - wins - losses). Example: 3 wins and 5
                // losses give 7/12. Because the record clears at 20 entries, the pool size never
                // reaches zero.
                int losesLeft = 10 - wins;
                int winsLeft = 10 - losses;

                win = Rand.Next(losesLeft + winsLeft) < losesLeft;
            }
            else
            {
                win = Rand.NextDouble() < 0.50;
            }

            DoubleOrNothingCard card;
            // The card colour follows the outcome: a win shows the guessed colour and a loss shows
            // the other colour. SelectCard picks the suit.
            if((win && selection == DoubleOrNothingColor.Red) || (!win && selection == DoubleOrNothingColor.Black))
            {
                card = SelectCard(new List<DoubleOrNothingCard>() { DoubleOrNothingCard.Diamond, DoubleOrNothingCard.Heart }, userData.History);
            }
            else
            {
                card = SelectCard(new List<DoubleOrNothingCard>() { DoubleOrNothingCard.Spade, DoubleOrNothingCard.Club }, userData.History);
            }
            
            // Recorded as a double. In every variant, a first round under the threshold counts
            // toward TotalTries.
            userData.AddHistory(card, win, true, first && underThreshold);

            if(win)
            {
                // A win doubles the stake and a loss zeroes it, so 500 becomes either 1000 or 0.
                newBetAmount = betAmount * 2.0;
            }
            else
            {
                newBetAmount = 0.0;
            }

            return card;
        }

        public DoubleOrNothingCard Quad(DoubleOrNothingData userData, DoubleOrNothingCard selection, double betAmount, double spinBetAmount, bool first, int variant, out double newBetAmount)
        {
            bool underThreshold = (spinBetAmount < 50000);

            bool win = false;
            if(variant == 2)
            {
                // Variant 2 gives a 27.5% win chance when the guessed suit is tied for the fewest
                // appearances in the history, and 22.5% otherwise. The fallback branch uses a flat
                // 25%.
                bool state = LogicalCard(userData.History, selection);

                if(state)
                    win = Rand.NextDouble() < 0.275;
                else
                    win = Rand.NextDouble() < 0.225;
            }
            else if(variant == 3)
            {
                int wins, losses;
                CountWinLoss(userData.QuadWinHistory, out wins, out losses);

                // The chance of a win is (5 - wins) / (20 - wins - losses). Example: 1 win and 4
                // losses give 4/15.
                int winsLeft = 5 - wins;
                int lossesLeft = 15 - losses;

                win = Rand.Next(winsLeft + lossesLeft) < winsLeft;
            }
            else
            {
                win = Rand.NextDouble() < 0.25;
            }

            DoubleOrNothingCard card;
            if(win)
            {
                card = selection;
            }
            else
            {
                // On a loss, the card shown can be any suit except the guessed one, again
                // favouring the suit seen least often.
                List<DoubleOrNothingCard> cards = new List<DoubleOrNothingCard>();
                if(selection != DoubleOrNothingCard.Club)
                    cards.Add(DoubleOrNothingCard.Club);
                if(selection != DoubleOrNothingCard.Diamond)
                    cards.Add(DoubleOrNothingCard.Diamond);
                if(selection != DoubleOrNothingCard.Heart)
                    cards.Add(DoubleOrNothingCard.Heart);
                if(selection != DoubleOrNothingCard.Spade)
                    cards.Add(DoubleOrNothingCard.Spade);

                card = SelectCard(cards, userData.History);
            }

            // Quad rounds are recorded in QuadWinHistory and never count toward TotalTries.
            userData.AddHistory(card, win, false, false);

            if(win)
            {
                // A win quadruples the stake, so 500 becomes 2000.
                newBetAmount = betAmount * 4.0;
            }
            else
            {
                newBetAmount = 0.0;
            }
            
            return card;
        }

        /// <summary>
        /// An empty history yields 0 wins and 0 losses.
        /// </summary>
        public void CountWinLoss(List<bool> history, out int wins, out int losses)
        {
            wins = 0;
            losses = 0;
            foreach(bool e in history)
            {
                if(e) wins++; else losses++;
            }
        }

        public DoubleOrNothingCard SelectCard(List<DoubleOrNothingCard> options, List<DoubleOrNothingCard> history)
        {
            // Options must be distinct, because Dictionary.Add throws on a repeated key.
            Dictionary<DoubleOrNothingCard, int> options_counts = new Dictionary<DoubleOrNothingCard,int>();
            foreach(DoubleOrNothingCard e in options)
            {
                options_counts.Add(e, 0);
            }

            foreach(DoubleOrNothingCard card in history)
            {
                if(options_counts.ContainsKey(card))
                    options_counts[card]++;
            }

            // 1000 is above any count reachable with a six-card history, so the first option
            // always lowers it.
            int smallest = 1000;
            foreach(int value in options_counts.Values)
            {
                if(value < smallest)
                    smallest = value;
            }

            List<DoubleOrNothingCard> smallestOptions = new List<DoubleOrNothingCard>();
            foreach(DoubleOrNothingCard e in options)
            {
                if(options_counts[e] == smallest)
                {
                    smallestOptions.Add(e);
                }
            }
            // Picks at random among the options tied for the lowest count. Example: with options
            // Spade and Club and a history of two spades and one club, Club is always returned.
            // Options must not be empty.
            return smallestOptions[Rand.Next(smallestOptions.Count)];
            
        }

        /// <summary>
        /// Returns true when the guessed colour would even out the red and black counts, or when
        /// the counts are already equal. Example: four black cards and two red cards make only Red
        /// true.
        /// </summary>
        public bool LogicalColor(List<DoubleOrNothingCard> history, DoubleOrNothingColor selection)
        {
            // first count the amount of red and black there is.
            int reds = 0;
            int blacks = 0;
            foreach(DoubleOrNothingCard card in history)
            {
                if(card == DoubleOrNothingCard.Diamond || card == DoubleOrNothingCard.Heart)
                {
                    reds++;
                }
                else
                {
                    blacks++;
                }
            }
            
            if(blacks == reds)
            {
                // equal?  lets now win to just make it look random.
                return true;
            }
            else if(blacks < reds)
            {
                // we need more black to make it even again.
                return selection == DoubleOrNothingColor.Black;
            }
            else
            {
                // we need more red to make it even again.
                return selection == DoubleOrNothingColor.Red;
            }
        }

        public bool LogicalCard(List<DoubleOrNothingCard> history, DoubleOrNothingCard selection)
        {
            int clubs = 0;
            int diamonds = 0;
            int hearts = 0;
            int spades = 0;
            foreach(DoubleOrNothingCard card in history)
            {
                if(card == DoubleOrNothingCard.Club)
                    clubs++;
                else if(card == DoubleOrNothingCard.Diamond)
                    diamonds++;
                else if(card == DoubleOrNothingCard.Heart)
                    hearts++;
                else
                    spades++;
            }

            // Finds the lowest suit count. The guess counts as logical when its suit is tied for
            // that minimum. Example: clubs 2, spades 2, hearts 1 and diamonds 1 make only Heart
            // and Diamond true.
            int amountToMakeEqual = hearts;
            if(diamonds < amountToMakeEqual)
                amountToMakeEqual = diamonds;
            if(clubs < amountToMakeEqual)
                amountToMakeEqual = clubs;
            if(spades < amountToMakeEqual)
                amountToMakeEqual = spades;

            if(selection == DoubleOrNothingCard.Club && clubs == amountToMakeEqual)
            {
                return true;
            }
            else if(selection == DoubleOrNothingCard.Diamond && diamonds == amountToMakeEqual)
            {
                return true;
            }
            else if(selection == DoubleOrNothingCard.Heart && hearts == amountToMakeEqual)
            {
                return true;
            }
            else if(selection == DoubleOrNothingCard.Spade && spades == amountToMakeEqual)
            {
                return true;
            }
            
            return false;
        }
    }
}
