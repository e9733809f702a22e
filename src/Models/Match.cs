/*
 * Holds one played match as MatchDayWindow saves it to Matches: opponent, date, kind, score, the
 * starting and bench player Ids and the timeline of events.
 */
using System;
using System.Collections.Generic;

namespace FootballBoardV1.Models
{
    public class Match
    {
        public Guid Id { get; set; }
        public string Opponent { get; set; } = string.Empty;
        public DateTime MatchDate { get; set; }
        public MatchType Type { get; set; }
        public int GoalsFor { get; set; }
        public int GoalsAgainst { get; set; }
        public bool IsFinished { get; set; }
        public List<Guid> StartingLineupIds { get; set; } = new List<Guid>();
        public List<Guid> SubstitutesIds { get; set; } = new List<Guid>();
        public List<MatchEvent> Events { get; set; } = new List<MatchEvent>();
    }
}
