/*
 * Holds one player's season targets. Position is "GK", "DEF", "MID" or "FWD"; a clean-sheet or
 * goals-conceded target of -1 means it is not tracked for that player.
 */
using System;

namespace FootballBoardV1.Models
{
    public class PlayerTarget
    {
        public Guid PlayerId { get; set; }
        public string Position { get; set; } = string.Empty;
        public int Goals { get; set; }
        public int Assists { get; set; }
        public int CleanSheets { get; set; }
        public int GoalsConceded { get; set; }
    }
}
