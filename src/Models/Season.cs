/*
 * Holds one season as saved in Seasons: its name, team, dates and stage, the team's targets, one
 * target per player, and the final totals written when the season is finished.
 */
using System;
using System.Collections.Generic;

namespace FootballBoardV1.Models
{
    public class Season
    {
        /// <summary>
        /// A new season gets its own Guid, which also names its file.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = string.Empty;
        public string TeamName { get; set; } = string.Empty;
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public SeasonStatus Status { get; set; }
        public TeamTarget TeamTarget { get; set; } = new TeamTarget();
        public List<PlayerTarget> PlayerTargets { get; set; } = new List<PlayerTarget>();
        public int FinalPoints { get; set; }
        public int FinalGoalsFor { get; set; }
        public int FinalGoalsAgainst { get; set; }
        public int FinalCleanSheets { get; set; }
    }
}
