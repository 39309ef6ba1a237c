using System;

namespace Engine
{
    //what size the card is on the deck
    public enum CardSize
    {
        Empty,
        Single,
        Tall,
        Big
    }
}
