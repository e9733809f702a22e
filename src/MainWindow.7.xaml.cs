/*
 * Builds part of the main window: a modal dialog that edits four season targets for either a squad
 * player or a scouting target. It also holds helpers that turn actual-versus-target counts into a
 * progress bar and percentage, draw pitch lines, and count match events per pitch zone. The edit
 * dialog is opened from an element whose Tag carries a PlayerTargetRow. Which of that row's two
 * source objects is set decides whether values are loaded from and saved to the player's profile
 * or the scouting target list. After a successful save the dialog refreshes the dashboard through
 * LoadDashboard and closes itself. The small row classes are plain property bags for grid binding.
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
using FootballBoardV1.PdfParsers;
using FootballBoardV1.Services;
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
        /// Which source is set steers the editor: a non-null SourcePlayer selects player mode, and
        /// otherwise SourceTarget is read and written. The display and percentage fields are
        /// preformatted strings. The editor reads only PlayerName and Position from them, for its
        /// heading.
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

        private void BtnEditPlayerTarget_Click(object sender, RoutedEventArgs e)
        {
            // Returns quietly when the clicked element's Tag is not a PlayerTargetRow, so the
            // handler can be attached to any element that carries one.
            if (((FrameworkElement)sender).Tag is not PlayerTargetRow row)
                return;

            // The dialog is built in code, not XAML. FindResource throws when a key cannot be
            // found, so every brush key used here must be available to this window.
            var win = new Window
            {
                Title = $"Edit Targets — {row.PlayerName}",
                Width = 500,
                Height = 480,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Background = (System.Windows.Media.Brush)FindResource("BgDarkBrush"),
                ResizeMode = ResizeMode.CanResize,
                MinWidth = 420,
                MinHeight = 400
            };

            // Seven auto-sized rows stack from top to bottom. The collapsed error text takes no
            // space until a validation failure shows it.
            var outer = new Grid { Margin = new Thickness(20) };
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // title
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // current values
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // 2 inputs row 1
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // 2 inputs row 2
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // note
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // error
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // buttons

            // Title
            var titleLbl = new TextBlock
            {
                Text = "✏  Edit Targets",
                Foreground = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 18)
            };
            Grid.SetRow(titleLbl, 0);
            outer.Children.Add(titleLbl);

            // Current values info box
            bool isPlayerMode = row.SourcePlayer != null;
            // isPlayerMode, set just above, is never reassigned and is captured by the Save
            // handler, so the mode stays fixed while the dialog is open.
            var infoBox = new Border
            {
                Background = (System.Windows.Media.Brush)FindResource("BgCardBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("BorderBrush"),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(14, 12, 14, 12),
                Margin = new Thickness(0, 0, 0, 18)
            };
            var infoSp = new StackPanel();
            // The heading shows the player's DisplayName and, if present, the position in player
            // mode. Otherwise it shows the row's PlayerName alone.
            infoSp.Children.Add(new TextBlock
            {
                Text = $"⚽ {(isPlayerMode ? row.SourcePlayer!.DisplayName : row.PlayerName)}" + (isPlayerMode && !string.IsNullOrEmpty(row.Position) ? $"  •  {row.Position}" : ""),
                Foreground = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 0, 0, 10)
            });

            // The four value panels fill one row of a 4-column grid in player mode, or a 2×2
            // layout otherwise.
            var gridInfo = new System.Windows.Controls.Primitives.UniformGrid
            {
                Columns = isPlayerMode ? 4 : 2,
                Rows = 2
            };
            // These show the values stored before editing. In scouting mode the null-conditional
            // read renders an empty value if SourceTarget is null.
            gridInfo.Children.Add(MkSmallPanel("⚽ Goals", $"{(isPlayerMode ? row.SourcePlayer!.TargetGoals : row.SourceTarget?.TargetGoals)}", (System.Windows.Media.Brush)FindResource("AccentGoldBrush")));
            gridInfo.Children.Add(MkSmallPanel("🎯 Assists", $"{(isPlayerMode ? row.SourcePlayer!.TargetAssists : row.SourceTarget?.TargetAssists)}", (System.Windows.Media.Brush)FindResource("SkyBlueBrush")));
            gridInfo.Children.Add(MkSmallPanel("🧤 Clean Sheets", $"{(isPlayerMode ? row.SourcePlayer!.TargetCleanSheets : row.SourceTarget?.TargetCleanSheets)}", (System.Windows.Media.Brush)FindResource("AccentGreenBrush")));
            gridInfo.Children.Add(MkSmallPanel("🥅 Goals Conceded", $"{(isPlayerMode ? row.SourcePlayer!.TargetGoalsConceded : row.SourceTarget?.TargetGoalsConceded)}", (System.Windows.Media.Brush)FindResource("GrayTextBrush")));
            infoSp.Children.Add(gridInfo);
            infoBox.Child = infoSp;
            Grid.SetRow(infoBox, 1);
            outer.Children.Add(infoBox);

            // Input row 1: Goals, Assists
            var inputRow1 = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 8) };

            var goalsBox = new StackPanel { Orientation = Orientation.Vertical, Width = 155 };
            goalsBox.Children.Add(new TextBlock { Text = "Goals Target", Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"), FontSize = 10, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) });
            // Player mode pre-fills each box with the current target. Scouting mode starts blank,
            // so all four values must be typed before Save passes validation.
            var txtGoals = new TextBox
            {
                Text = isPlayerMode ? row.SourcePlayer!.TargetGoals.ToString() : "",
                Background = (System.Windows.Media.Brush)FindResource("BgMidBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                BorderThickness = new Thickness(1.5),
                Padding = new Thickness(10, 8, 10, 8),
                Height = 32,
                FontSize = 13
            };
            goalsBox.Children.Add(txtGoals);
            inputRow1.Children.Add(goalsBox);

            var assistBox = new StackPanel { Orientation = Orientation.Vertical, Width = 155, Margin = new Thickness(20, 0, 0, 0) };
            assistBox.Children.Add(new TextBlock { Text = "Assists Target", Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"), FontSize = 10, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) });
            var txtAssists = new TextBox
            {
                Text = isPlayerMode ? row.SourcePlayer!.TargetAssists.ToString() : "",
                Background = (System.Windows.Media.Brush)FindResource("BgMidBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                BorderThickness = new Thickness(1.5),
                Padding = new Thickness(10, 8, 10, 8),
                Height = 32,
                FontSize = 13
            };
            assistBox.Children.Add(txtAssists);
            inputRow1.Children.Add(assistBox);

            Grid.SetRow(inputRow1, 2);
            outer.Children.Add(inputRow1);

            // Input row 2: Clean Sheets, Goals Conceded
            var inputRow2 = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 12) };

            var csBox = new StackPanel { Orientation = Orientation.Vertical, Width = 155 };
            csBox.Children.Add(new TextBlock { Text = "Clean Sheets Target", Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"), FontSize = 10, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) });
            var txtCS = new TextBox
            {
                Text = isPlayerMode ? row.SourcePlayer!.TargetCleanSheets.ToString() : "",
                Background = (System.Windows.Media.Brush)FindResource("BgMidBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                BorderThickness = new Thickness(1.5),
                Padding = new Thickness(10, 8, 10, 8),
                Height = 32,
                FontSize = 13
            };
            csBox.Children.Add(txtCS);
            inputRow2.Children.Add(csBox);

            var conBox = new StackPanel { Orientation = Orientation.Vertical, Width = 155, Margin = new Thickness(20, 0, 0, 0) };
            conBox.Children.Add(new TextBlock { Text = "Goals Conceded Target (lower)", Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"), FontSize = 10, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) });
            var txtCon = new TextBox
            {
                Text = isPlayerMode ? row.SourcePlayer!.TargetGoalsConceded.ToString() : "",
                Background = (System.Windows.Media.Brush)FindResource("BgMidBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                BorderThickness = new Thickness(1.5),
                Padding = new Thickness(10, 8, 10, 8),
                Height = 32,
                FontSize = 13
            };
            conBox.Children.Add(txtCon);
            inputRow2.Children.Add(conBox);

            Grid.SetRow(inputRow2, 3);
            outer.Children.Add(inputRow2);

            // Note
            if (isPlayerMode)
            {
                // Either branch puts a hint into row 4, so that row is always filled; only the
                // wording differs by mode.
                var note = new TextBlock
                {
                    Text = "💡 These values are the player's actual season targets from their profile. Changes will sync with their profile.",
                    Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"),
                    FontSize = 11,
                    TextWrapping = TextWrapping.Wrap
                };
                Grid.SetRow(note, 4);
                outer.Children.Add(note);
            }
            else
            {
                var note = new TextBlock
                {
                    Text = "💡 Targets here are per-match (aggregate across all season matches).",
                    Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"),
                    FontSize = 11,
                    TextWrapping = TextWrapping.Wrap
                };
                Grid.SetRow(note, 4);
                outer.Children.Add(note);
            }

            // Error message
            var errText = new TextBlock
            {
                Foreground = new SolidColorBrush(Colors.White),   // overridden in ReportTargetError
                FontSize = 10,
                Margin = new Thickness(0, 8, 0, 0),
                Visibility = Visibility.Collapsed
            };
            // Starts collapsed. ReportTargetError recolours and reveals it, and nothing hides it
            // again while the dialog stays open.
            Grid.SetRow(errText, 5);
            outer.Children.Add(errText);

            // Buttons
            var btnRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 20, 0, 0)
            };

            var btnCancel = new Button
            {
                Content = "Cancel",
                Background = new SolidColorBrush(Color.FromRgb(0x4e, 0x5d, 0x70)),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                Padding = new Thickness(18, 10, 18, 10),
                MinWidth = 80,
                Margin = new Thickness(0, 0, 8, 0)
            };
            // Cancel only closes the window, and nothing typed is written to the player or target.
            btnCancel.Click += (s, ev) => win.Close();
            btnRow.Children.Add(btnCancel);

            var btnSave = new Button
            {
                Content = "💾 Save",
                Background = (System.Windows.Media.Brush)FindResource("AccentGreenBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                Padding = new Thickness(18, 10, 18, 10),
                MinWidth = 80,
                FontWeight = FontWeights.Bold
            };
            btnSave.Click += (s, ev) =>
            {
                // Fields are checked in screen order and the first failure stops the handler. Only
                // one message shows at a time, and nothing is saved until all four parse as whole
                // numbers of 0 or more. Trim lets " 5 " through, while "5.0" or an empty box fails
                // TryParse.
                if (!int.TryParse(txtGoals.Text.Trim(), out var eG) || eG < 0)
                { ReportTargetError(errText, "Goals Target must be 0 or greater."); return; }
                if (!int.TryParse(txtAssists.Text.Trim(), out var eA) || eA < 0)
                { ReportTargetError(errText, "Assists Target must be 0 or greater."); return; }
                if (!int.TryParse(txtCS.Text.Trim(), out var eCS) || eCS < 0)
                { ReportTargetError(errText, "Clean Sheets Target must be 0 or greater."); return; }
                if (!int.TryParse(txtCon.Text.Trim(), out var eCon) || eCon < 0)
                { ReportTargetError(errText, "Goals Conceded Target must be 0 or greater (lower = better)."); return; }

                // Player mode assigns the new values onto the player object first, because both
                // persistence calls receive that same object afterwards. ProfileAutoSave gets it
                // wrapped in a one-item list.
                if (isPlayerMode)
                {
                    row.SourcePlayer!.TargetGoals = eG;
                    row.SourcePlayer.TargetAssists = eA;
                    row.SourcePlayer.TargetCleanSheets = eCS;
                    row.SourcePlayer.TargetGoalsConceded = eCon;
                    PlayerService.SavePlayerTarget(BoardProjectService.ActiveProjectRoot, row.SourcePlayer);
                    ProfileAutoSave.SaveProfile(BoardProjectService.ActiveProjectRoot, new List<Player> { row.SourcePlayer });
                }
                else
                {
                    // Scouting mode edits the target object in place, then saves the whole
                    // LoadedTargets list rather than this one entry.
                    var t = row.SourceTarget;
                    t.TargetGoals = eG;
                    t.TargetAssists = eA;
                    t.TargetCleanSheets = eCS;
                    t.TargetGoalsConceded = eCon;
                    Services.ScoutingService.SaveTargets(LoadedTargets);
                }

                // The dashboard reload runs before Close, so the main table rebuilds its rows from
                // the updated values.
                LoadDashboard(); // Refresh main table
                win.Close();
            };
            btnRow.Children.Add(btnSave);

            Grid.SetRow(btnRow, 6);
            outer.Children.Add(btnRow);

            win.Content = outer;
            // ShowDialog blocks until the dialog closes, so this handler returns only after Save,
            // Cancel or the window's own close button.
            win.ShowDialog();
        }

        /// <summary>
        /// The error colour is set here rather than at creation, so the text only turns red once a
        /// message is shown. Each call replaces the previous message.
        /// </summary>
        static void ReportTargetError(TextBlock txt, string msg)
        {
            txt.Text = $"⚠ {msg}";
            txt.Foreground = new SolidColorBrush(Color.FromRgb(0xFE, 0x6B, 0x75));
            txt.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Adds one thin line segment to the canvas. A null stroke falls back to lc, so callers can
        /// pass a per-line colour or use the shared default.
        /// </summary>
        private static void MkPitchLine(double x1, double y1, double x2, double y2,
            SolidColorBrush? stroke, Canvas canvas, SolidColorBrush lc)
        {
            canvas.Children.Add(new Line
            {
                X1 = x1,
                Y1 = y1,
                X2 = x2,
                Y2 = y2,
                Stroke = stroke ?? lc,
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
            var zones = new int[5, 4];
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
                int col = Math.Min(3, (int)(ev.ZoneX * 4));
                int row = Math.Min(4, (int)(ev.ZoneY * 5));
                zones[row, col]++;
            }

            return zones;
        }
    }
}
