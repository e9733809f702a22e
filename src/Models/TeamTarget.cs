/*
 * Holds the team's season targets: matches, points, goals for and against, and clean sheets.
 */
namespace FootballBoardV1.Models
{
    public class TeamTarget
    {
        public int TotalMatches { get; set; }
        public int Points { get; set; }
        public int GoalsFor { get; set; }
        public int GoalsAgainst { get; set; }
        public int CleanSheets { get; set; }
    }
}
