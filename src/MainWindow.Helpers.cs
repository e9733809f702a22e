/*
 * Builds part of the main window: helpers that restore saved exercises, turn actual-versus-target
 * counts into a progress bar and percentage, draw pitch lines, and count match events per pitch
 * zone. The small row classes are plain property bags for grid binding; a PlayerTargetRow also
 * carries the player and target that the Seasons handler hands to PlayerTargetWindow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using FootballBoardV1.Models;
using Microsoft.Win32;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Appends every saved item to the collection in list order without clearing it first, so
        /// items already in the collection stay ahead of the restored ones. Each Add raises its own
        /// collection-changed notification, so a bound list updates item by item.
        /// </summary>
        internal static void RestoreExercises(ObservableCollection<ExerciseViewModel> col, List<ExerciseViewModel> saved) { foreach (var s in saved) col.Add(s); }
        /// <summary>
        /// Applies value + progress-bar + pct-label in one call.
        /// lowerBetter=true for clean-sheets / goals-conceded (fewer = better),
        /// false for goals / assists (more = better).
        /// </summary>
        internal static void SetTargetProgress(TextBlock lbl, ProgressBar pb, TextBlock pctLbl, int actual, int target, bool lowerBetter = false)
        {
            // The label always shows the raw numbers, e.g. "12 / 10", even when the bar is capped.
            lbl.Text = $"{actual} / {target}";

            // More-is-better case: the share of the target reached, capped at 100. E.g. 8 of 10
            // gives 80, and 15 of 10 gives 100. A target of 0 or less yields 0 rather than
            // dividing by zero.
            double pct = target > 0
                ? Math.Min(100, 100.0 * actual / target)
                : 0;

            // The fewer-is-better case replaces that value. Staying at or under the target counts
            // as full, and going over shrinks the bar in proportion: target 10 with actual 12
            // gives 100*10/12 ≈ 83.3. With a target of 0 this branch is skipped, so the bar stays
            // at 0 even when actual is 0.
            if (lowerBetter && target > 0)
            {
                pct = (actual <= target)
                    ? 100
                    : Math.Max(0, 100.0 * target / actual);
            }

            pb.Value = pct;
            // F0 rounds to a whole number for display only, so 83.3 shows as "83%" while the bar
            // keeps the fraction.
            pctLbl.Text = $"{pct:F0}%";
        }

        // Helper types used in binding lists
        class ScorerStatRow
        {
            /// <summary>
            /// Empty-string defaults keep bound text cells from receiving null.
            /// </summary>
            public string PlayerName { get; set; } = "";
            public int Goals { get; set; }
            public int Assists { get; set; }
            public int KeyPasses { get; set; }
        }

        /// <summary>
        /// CleanSheets is text rather than a number, so a row can show the default dash when no
        /// value applies.
        /// </summary>
        class CardStatRow
        {
            public string PlayerName { get; set; } = "";
            public int Yellow { get; set; }
            public int Red { get; set; }
            public string CleanSheets { get; set; } = "—";
        }

        /// <summary>
        /// BtnEditPlayerTarget_Click opens the target editor for SourcePlayer and SourceTarget;
        /// rows without a SourcePlayer are ignored. The display and percentage fields are
        /// preformatted strings.
        /// </summary>
        class PlayerTargetRow
        {
            public PlayerTarget? SourceTarget { get; set; }
            public Player? SourcePlayer { get; set; }
            public string PlayerName { get; set; } = "";
            public string Position { get; set; } = "";
            public string GoalsDisplay { get; set; } = "";
            public string AssistsDisplay { get; set; } = "";
            public string CleanSheetsDisplay { get; set; } = "";
            public string GoalsConcededDisplay { get; set; } = "";
            public string GoalsPct { get; set; } = "";
            public string AssistsPct { get; set; } = "";
        }

        /// <summary>
        /// Holds the match date plus preformatted opponent, type and result text for the match log
        /// grid.
        /// </summary>
        class MatchLogRow
        {
            public DateTime MatchDate { get; set; }
            public string Opponent { get; set; } = "";
            public string Type { get; set; } = "";
            public string ResultDisplay { get; set; } = "";
        }

        /// <summary>
        /// Present is a count, while Pct and AvgRating are preformatted strings; AvgRating shows a
        /// dash until set.
        /// </summary>
        class AttendRow
        {
            public string PlayerName { get; set; } = "";
            public int Present { get; set; }
            public string Pct { get; set; } = "";
            public string AvgRating { get; set; } = "—";
        }

        /// <summary>
        /// Holds rank, best, latest and trend for a leaderboard, with all but Rank kept as display
        /// text.
        /// </summary>
        class LeaderRow
        {
            public int Rank { get; set; }
            public string PlayerName { get; set; } = "";
            public string Best { get; set; } = "";
            public string Latest { get; set; } = "";
            public string Trend { get; set; } = "";
        }

        /// <summary>
        /// Adds one thin line segment to the canvas. A null stroke falls back to lc, so callers can
        /// pass a per-line colour or use the shared default; without lc the line is the faint
        /// white the zone maps draw with.
        /// </summary>
        private static void MkPitchLine(double x1, double y1, double x2, double y2,
            SolidColorBrush? stroke, Canvas canvas, SolidColorBrush? lc = null)
        {
            canvas.Children.Add(new Line
            {
                X1 = x1,
                Y1 = y1,
                X2 = x2,
                Y2 = y2,
                Stroke = stroke ?? lc ?? new SolidColorBrush(Color.FromArgb(60, 255, 255, 255)),
                StrokeThickness = 0.7
            });
        }

        /// <summary>
        /// Returns counts indexed as [row, column], with the row taken from ZoneY and the column
        /// from ZoneX. Events are filtered first by type and then by player, so a null filterPlayer
        /// counts that type for everyone in the match.
        /// </summary>
        private static int[,] BuildZoneMap(FootballBoardV1.Models.Match match, FootballBoardV1.Models.Player? filterPlayer, string evType)
        {
            // 5 rows (Y: 0–4) × 4 columns (X: 0–3)
            var zones = new int[ShotMapRows, ShotMapCols];
            // Pull all events of the given type from the match.
            var evts = match.Events.Where(ev => ev.EventType == evType).ToList();

            // If filtered to one player, only count their events
            if (filterPlayer != null)
                evts = evts.Where(ev => ev.PlayerId == filterPlayer.Id).ToList();

            foreach (var ev in evts)
            {
                // Events with a negative coordinate are left out of every zone.
                if (ev.ZoneX < 0 || ev.ZoneY < 0) continue;
                // Coordinates are scaled to the grid, truncated, then clamped so the far edge
                // lands in the last cell. E.g. ZoneX 0.6 → 2.4 → column 2; ZoneX 1.0 → 4 → clamped
                // to 3; ZoneY 0.95 → 4.75 → row 4.
                int col = Math.Min(ShotMapCols - 1, (int)(ev.ZoneX * ShotMapCols));
                int row = Math.Min(ShotMapRows - 1, (int)(ev.ZoneY * ShotMapRows));
                zones[row, col]++;
            }

            return zones;
        }
    }
}
