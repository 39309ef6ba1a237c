/*
 * Offer bonus view: shows the offer range, current offer and tries, raises take or pass, and shows
 * the final amount.
 */
using System;
using UnityEngine;
using Engine;

public interface IDealOrNoDealBonusView : IBonusView, IView
{
    event Action OnTakeDeal;
    event Action OnPassDeal;

    void SetOfferInfo(double low, double high, int tries);
    void SetCurrentOffer(double value, int tries);
    void CompleteBonus(double amount);
}
