/*
 * Holds one entry of a match timeline: the minute text (such as "45+1'"), the event kind, its
 * details, the player it concerns (Guid.Empty for none) and where on the pitch it happened, as
 * fractions of the whole pitch; -1 means no zone was picked.
 */
using System;

namespace FootballBoardV1.Models
{
    public class MatchEvent
    {
        public string Minute { get; set; } = string.Empty;
        public string EventType { get; set; } = string.Empty;
        public string Details { get; set; } = string.Empty;
        public Guid PlayerId { get; set; } = Guid.Empty;
        public double ZoneX { get; set; } = -1;
        public double ZoneY { get; set; } = -1;
    }
}
