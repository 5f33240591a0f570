namespace DeckSuggester.App.Infrastructure
{
    /// <summary>
    /// A card moves down from Current to AllowedCards to ForbiddenCards; Control is last.
    /// </summary>
    public enum CardsLevel
    {
        NotSet = -1,
        Current = 0,
        AllowedCards,
        ForbiddenCards,
        Control
    }

    /// <summary>
    /// None and NoVote are one value: a deck without a rating.
    /// </summary>
    public enum UserRating
    {
        None = 0,
        NoVote = None,
        Good,
        Bad
    }
}
