/*
 * Flags-attributed values naming which kinds of targets a card can hit.
 */
using System;

namespace DeckSuggester.Model
{
    [Flags]
    public enum CardTarget
    {
        Air = 0,
        Ground = 1,
        Buildings = 2,
        AirAndGround = 3,
        Troops = 4
    }
}
