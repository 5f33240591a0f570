/*
 * Card model holding a card's game data, serialized to and from indented JSON through Newtonsoft
 * in CardEx. Image and FileName are derived from NormalizedName and left out of the JSON. Identity
 * rests on Id alone: Equals and GetHashCode both use it, so checks such as Deck's Distinct treat
 * two cards with the same Id as one card.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DeckSuggester.Model
{
    [DebuggerDisplay("{NormalizedName}")]
    public class Card
    {
        int id;

        public string Name { get; set; }

        [JsonIgnore]
        public string Image { get { return $"{NormalizedName}.png"; } }

        [JsonIgnore]
        public string FileName { get { return $"{NormalizedName}.json"; } }

        public string NormalizedName { get; set; }

        public int Cost { get; set; }

        public string WikiUrl { get; set; }

        public string Description { get; set; }

        public int Arena { get; set; }

        public string Rarity { get; set; }

        public string Type { get; set; }

        public CardTarget Target { get; set; }

        public int GameId { get; set; }

        public int Id
        {
            get { return id; }
            // Id may be set while it is still 0, which lets deserialization assign it once; after
            // a nonzero value is stored, any further set throws, e.g. setting 5 and then 7.
            set
            {
                if(id != 0)
                {
                    throw new InvalidOperationException( "The id of a card cannot change.");
                }

                id = value;
            }
        }

        public override string ToString()
        {
            return NormalizedName;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is Card && object.Equals(id, ((Card)obj).id);
        }

        public bool CanTargetAir()
        {
            return Target == CardTarget.AirAndGround || Target == CardTarget.Air;
        }
    }

    public static class CardEx
    {
        public static Card FromJson(string json)
        {
            return JsonConvert.DeserializeObject<Card>(json);
        }

        public static string ToJson(this Card card)
        {
            return JsonConvert.SerializeObject(card, Formatting.Indented);
        }

        public static string Print(this List<Card> cards)
        {
            // Each name is followed by ", ", so cards A and B give "A, B, " and an empty list
            // gives an empty string.
            return cards.Aggregate(String.Empty, (current, card) => current + $"{card.Name}, ");
        }
    }

}
