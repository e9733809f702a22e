/*
 * Backs the statistics and season tabs of the main window: it redraws the four zone maps, re-sorts
 * the scorer and discipline tables, summarises training attendance and ratings, ranks fitness test
 * results, and loads, saves and shows the current season. Each season is stored as one JSON file
 * in the Seasons folder, and LoadCurrentSeason chooses which one becomes _currentSeason, the field
 * every season view reads. After any season change, RefreshSeasonUI sets the badge and field
 * locks, then calls RefreshSeasonProgress and RefreshPlayerTargets, which recompute actual figures
 * from all matches dated inside the season. The stats views share one player selector, where an
 * entry whose first name is "— All" means no filter.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using FootballBoardV1.Models;
using System.Text.Json.Serialization;
using System.Net.Http;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds all four zone maps whenever the pitch changes size, using the same data as the
        /// stats view: finished matches of the filtered season, narrowed to one player unless the
        /// "— All" entry (or nothing) is selected. Matches with a null Events list count as having
        /// no events.
        /// </summary>
        private void ZonePitch_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var allEvents = GetZoneMapEvents();
            RenderUnifiedZoneMap(zonePitchGoals, CountUnifiedZones(allEvents, "Goal"), "#27AE60");
            RenderUnifiedZoneMap(zonePitchChances, CountUnifiedZones(allEvents, "Chance"), "#9B59B6");
            RenderUnifiedZoneMap(zonePitchAssists, CountUnifiedZones(allEvents, "Assist"), "#2980B9");
            RenderUnifiedZoneMap(zonePitchKeyPasses, CountUnifiedZones(allEvents, "Key Pass"), "#E67E22");
        }

        /// <summary>
        /// The events the on-screen zone maps show: those of the season's finished matches, of the
        /// selected player unless "— All" (or nothing) is selected.
        /// </summary>
        private List<MatchEvent> GetZoneMapEvents()
        {
            var finished = GetFilteredMatchesBySeason().Where(m => m.IsFinished).ToList();
            var fp = cmbStatPlayer?.SelectedItem as Player;
            Player zp = fp != null && fp.FirstName != "— All" ? fp : null;
            var allEvents = finished.SelectMany(m => m.Events ?? new List<MatchEvent>()).ToList();
            if (zp != null) allEvents = allEvents.Where(ev => ev.PlayerId == zp.Id).ToList();
            return allEvents;
        }

        // ================================================================
        // STATS — SORT & FILTER EVENT HANDLERS
        // ================================================================
        private void BtnSortScorers_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The button's Tag string becomes the sort key; buttons without a string Tag are
            // ignored.
            if (sender is System.Windows.Controls.Button btn && btn.Tag is string tag)
            {
                _scorerSort = tag;
                ApplyScorerSort();
            }
        }

        private void BtnSortDisc_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same pattern as the scorer sort: the Tag string is stored in _discSort and the
            // discipline table is re-sorted.
            if (sender is System.Windows.Controls.Button btn && btn.Tag is string tag)
            {
                _discSort = tag;
                ApplyDiscSort();
            }
        }

        private void RefreshTrainingStats()
        {
            // Returns early while the stats controls are not yet created, so this can be called
            // safely during window start-up.
            if (txtStatSessions == null) return;
            var sessions = LoadAllTrainingSessions();
            var filterPlayer = cmbStatPlayer.SelectedItem as Player;
            // The "— All" entry is treated as no filter.
            if (filterPlayer is { FirstName: "— All" }) filterPlayer = null;
            // A player is matched in session records by nickname, falling back to last name when
            // the nickname is empty.
            var playerNick = filterPlayer == null ? null
                : string.IsNullOrEmpty(filterPlayer.Nickname) ? filterPlayer.LastName : filterPlayer.Nickname;

            // The session log accepts either the nickname/last-name form or DisplayName, while the
            // attendance and rating figures below match on the nickname/last-name form alone.
            var relevant = filterPlayer == null ? sessions.AsEnumerable()
                : sessions.Where(s => s.Players != null && s.Players.Any(p => p.Name == playerNick || p.Name == filterPlayer.DisplayName));

            // Newest sessions come first in the log. Date is the day/month/year text the form saves,
            // so it is parsed once to sort and format it; Duration holds the minutes.
            var rel = relevant.Select(s => (Session: s, Day: StatsExporter.ParseDate(s.Date)))
                .OrderByDescending(x => x.Day).ToList();
            lstStatSessionLog.ItemsSource = rel.Select(x => new
            {
                Weekday = x.Day.ToString("ddd"),
                DateStr = x.Day.ToString("dd/MM/yyyy"),
                Duration = $"{x.Session.Duration}'",
                Focus = x.Session.SessionType
            }).ToList();

            // attendance: only sessions with player entries count, so a plan saved before
            // post-training (an empty Players list) is not taken as a session at 0 %
            var allRel = sessions.Where(s => s.Players != null && s.Players.Any()).ToList();
            if (filterPlayer != null)
            {
                // The denominator is every session with player entries, not only sessions this
                // player appears in; for example, attending 6 of 10 recorded sessions shows "6/10"
                // and "60%".
                int total = allRel.Count;
                int attended = allRel.Count(s => s.Players.Any(p => p.Name == playerNick && p.Attended));
                txtStatSessions.Text = $"{attended}/{total}";
                double pct = total > 0 ? (100.0 * attended / total) : 0;
                txtStatAvgAttend.Text = $"{pct:F0}%";
                var ratings = allRel.SelectMany(s => s.Players.Where(p => p.Name == playerNick && p.Rating > 0))
                    .Select(p => (double)p.Rating).ToList();
                // Ratings of 0 (absent or unrated) are skipped, as in the per-player table. The
                // average is rounded half away from zero, so 6.5 shows as 7; "—" appears when no
                // ratings exist.
                if (txtStatAvgRating != null) txtStatAvgRating.Text = ratings.Any() ? ((int)Math.Round(ratings.Average(), MidpointRounding.AwayFromZero)).ToString() : "—";
            }
            else
            {
                // Unfiltered, the count is all loaded sessions, including any whose Players list
                // is null or empty, while the averages use only sessions that have player entries.
                txtStatSessions.Text = sessions.Count.ToString();
                double avg = allRel.Any() ? allRel.Average(s => s.AttendanceRate) : 0;
                txtStatAvgAttend.Text = $"{avg:F0}%";
                // This team-wide average includes every player entry, zero ratings included,
                // unlike the per-player table below.
                var ratings = allRel.SelectMany(s => s.Players).Select(p => (double)p.Rating).ToList();
                if (txtStatAvgRating != null) txtStatAvgRating.Text = ratings.Any() ? ((int)Math.Round(ratings.Average(), MidpointRounding.AwayFromZero)).ToString() : "—";
            }

            // Accumulates, per player name, sessions attended, sessions listed, and the sum and
            // count of positive ratings.
            var playerRows = new Dictionary<string, (int Att, int Total, double RatingSum, int RatingCount)>();
            foreach (var session in allRel)
                foreach (var p in session.Players)
                {
                    // Value tuples read from a dictionary are copies, so the whole tuple is
                    // rebuilt and stored back rather than changed in place.
                    if (!playerRows.ContainsKey(p.Name)) playerRows[p.Name] = (0, 0, 0.0, 0);
                    // Ratings of zero or below count toward neither the sum nor the count; for
                    // example, ratings 0, 6 and 8 give a sum of 14 over 2 and an average of 7.
                    playerRows[p.Name] = (playerRows[p.Name].Att + (p.Attended ? 1 : 0), playerRows[p.Name].Total + 1,
                        playerRows[p.Name].RatingSum + (p.Rating > 0 ? p.Rating : 0), playerRows[p.Name].RatingCount + (p.Rating > 0 ? 1 : 0));
                }

            // Rows are ordered by sessions attended, most first; a player with no positive ratings
            // shows a dash.
            var rows = playerRows.Select(kv => new AttendRow
            {
                PlayerName = kv.Key,
                Present = kv.Value.Att,
                Pct = $"{(kv.Value.Total > 0 ? (100.0 * kv.Value.Att / kv.Value.Total) : 0):F0}%",
                AvgRating = kv.Value.RatingCount > 0 ? (kv.Value.RatingSum / kv.Value.RatingCount).ToString("F1") : "—"
            }).OrderByDescending(r => r.Present).ToList();
            lstStatAttendance.ItemsSource = rows;
        }

        private void RefreshTestStats()
        {
            // The test-type list holds each distinct test name once, in alphabetical order.
            var names = _allTestRecords.Select(r => r.DisplayName).Distinct().OrderBy(n => n).ToList();
            cmbStatTestType.ItemsSource = names;
            // Choosing the first item raises SelectionChanged, which fills the leaderboard. A
            // selection the new list still holds is kept without that event, so the leaderboard is
            // refilled for it here.
            if (cmbStatTestType.SelectedItem == null && names.Any())
                cmbStatTestType.SelectedIndex = 0;
            else
                cmbStatTestType_SelectionChanged(cmbStatTestType, null);
        }

        private void cmbStatTestType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbStatTestType.SelectedItem is not string testName) return;
            // Whether lower results are better comes from the group's first record, with
            // lower-is-better assumed when the group is empty.
            var group = _allTestRecords.Where(r => r.DisplayName == testName).ToList();
            bool lowerBetter = group.FirstOrDefault()?.LowerIsBetter ?? true;
            txtStatTestLeaderHeader.Text = $"LEADERBOARD — {testName}";
            // Sorting on the negated best result gives a descending order for higher-is-better
            // tests; OrderBy keeps the original order for ties.
            var ranked = group.Select(r => new
            {
                r.PlayerName,
                Best = r.GetBestResult(lowerBetter),
                Latest = r.GetLatestResult(),
                r.Trend
            }).OrderBy(r => lowerBetter ? r.Best : -r.Best).ToList();
            // Ranks are positions in the sorted list, so tied results still get consecutive ranks
            // such as 1 and 2.
            var rows = ranked.Select((r, idx) => new LeaderRow
            {
                Rank = idx + 1,
                PlayerName = r.PlayerName,
                Best = r.Best.ToString("F2"),
                Latest = r.Latest.ToString("F2"),
                Trend = r.Trend
            }).ToList();
            lstStatTestLeader.ItemsSource = rows;
        }

                /// <summary>
                /// Season files are kept in a Seasons subfolder of the application's data folder.
                /// </summary>
                private string seasonPath => Path.Combine(dataPath, "Seasons");

        /// <summary>
        /// Creates the folder before loading so a first run finds an empty folder, then loads
        /// before refreshing so the UI sees the chosen season.
        /// </summary>
        private void InitSeasonTab()
        {
            Directory.CreateDirectory(seasonPath);
            LoadCurrentSeason();
            RefreshSeasonUI();
        }

        private void LoadCurrentSeason()
        {
            // Cleared first so that, when the folder or its files are missing, the tab falls back
            // to setup mode.
            _currentSeason = null;
            if (!Directory.Exists(seasonPath)) return;

            var files = Directory.GetFiles(seasonPath, "*.json");
            // A file that fails to read or parse is skipped rather than stopping the load.
            var seasons = files
                .Select(f => { try { return JsonSerializer.Deserialize<Season>(File.ReadAllText(f)); } catch { return null; } })
                .Where(s => s != null)
                .OrderByDescending(s => s.StartDate)
                .ToList();

            // The newest season (by start date) that is not finished wins; when all are finished,
            // the newest one is shown.
            _currentSeason = seasons.FirstOrDefault(s => s.Status != SeasonStatus.Finished) ?? seasons.FirstOrDefault();
        }

        private void SaveCurrentSeason()
        {
            if (_currentSeason == null) return;
            Directory.CreateDirectory(seasonPath);
            // The file is named by season Id, so saving again overwrites that season's own file
            // and never adds a duplicate.
            string file = Path.Combine(seasonPath, $"{_currentSeason.Id}.json");
            var opts = new JsonSerializerOptions { WriteIndented = true };
            File.WriteAllText(file, JsonSerializer.Serialize(_currentSeason, opts));
        }

        private void RefreshSeasonUI()
        {
            // No season at all counts as setup, so the form is editable and the start button
            // shows.
            bool isSetup = _currentSeason == null || _currentSeason.Status == SeasonStatus.Setup;
            bool isActive = _currentSeason?.Status == SeasonStatus.Active;
            bool isFinished = _currentSeason?.Status == SeasonStatus.Finished;

            // Update status badge
            if (isSetup)
            {
                bdSeasonStatus.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(0x27, 0xAE, 0x60));
                txtSeasonStatus.Text = "SETUP";
            }
            if (isActive)
            {
                bdSeasonStatus.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(0x29, 0x80, 0xB9));
                txtSeasonStatus.Text = "ACTIVE";
            }
            if (isFinished)
            {
                bdSeasonStatus.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(0x7F, 0x8C, 0x8D));
                txtSeasonStatus.Text = "FINISHED";
            }

            // Populate fields
            if (_currentSeason != null)
            {
                txtSeasonTeamName.Text = _currentSeason.TeamName;
                txtSeasonName.Text = _currentSeason.Name;
                dpSeasonStart.SelectedDate = _currentSeason.StartDate;
                dpSeasonEnd.SelectedDate = _currentSeason.EndDate;
                txtTargetMatches.Text = _currentSeason.TeamTarget.TotalMatches.ToString();
                txtTargetPoints.Text = _currentSeason.TeamTarget.Points.ToString();
                txtTargetGoalsFor.Text = _currentSeason.TeamTarget.GoalsFor.ToString();
                txtTargetGoalsAgainst.Text = _currentSeason.TeamTarget.GoalsAgainst.ToString();
                txtTargetCleanSheets.Text = _currentSeason.TeamTarget.CleanSheets.ToString();
            }

            // Lock/unlock fields
            bool editable = isSetup;
            // Name, dates and team targets can be edited only during setup; they lock once the
            // season starts.
            var lockedFields = new System.Windows.FrameworkElement[] {
                txtSeasonTeamName, txtSeasonName, dpSeasonStart, dpSeasonEnd,
                txtTargetMatches, txtTargetPoints, txtTargetGoalsFor,
                txtTargetGoalsAgainst, txtTargetCleanSheets };
            foreach (var f in lockedFields) f.IsEnabled = editable;
            btnSaveSeason.IsEnabled = editable;

            // Exactly one of start, finish and new-season is shown, matching the setup, active and
            // finished states.
            btnStartSeason.Visibility = isSetup ? Visibility.Visible : Visibility.Collapsed;
            btnFinishSeason.Visibility = isActive ? Visibility.Visible : Visibility.Collapsed;
            btnNewSeason.Visibility = isFinished ? Visibility.Visible : Visibility.Collapsed;

            // Refresh progress and player targets
            RefreshSeasonProgress();
            // Both refreshes depend on the _currentSeason state set above.
            RefreshPlayerTargets();

            // Update stats team name
            if (txtStatsTeamName != null)
                txtStatsTeamName.Text = string.IsNullOrEmpty(_currentSeason?.TeamName) ? "MY TEAM" : _currentSeason.TeamName.ToUpperInvariant();
        }

        private void RefreshSeasonProgress()
        {
            // In setup, and also when there is no season, actual figures show as "--" and every
            // bar and percentage reads zero.
            if (_currentSeason == null || _currentSeason.Status == SeasonStatus.Setup)
            {
                // Setup mode: show target only, zero actuals
                int targetPts = _currentSeason?.TeamTarget.Points ?? 0;
                int targetGF = _currentSeason?.TeamTarget.GoalsFor ?? 0;
                int targetGA = _currentSeason?.TeamTarget.GoalsAgainst ?? 0;
                int targetCS = _currentSeason?.TeamTarget.CleanSheets ?? 0;

                txtProgressPoints.Text = $"-- / {targetPts}";
                txtProgressGoalsFor.Text = $"-- / {targetGF}";
                txtProgressGoalsAgainst.Text = $"-- / {targetGA}";
                txtProgressCS.Text = $"-- / {targetCS}";

                pbPoints.Value = pbGoalsFor.Value = pbGoalsAgainst.Value = pbCS.Value = 0;
                txtProgressPointsPct.Text = txtProgressGoalsForPct.Text =
                    txtProgressGoalsAgainstPct.Text = txtProgressCSPct.Text = "0%";
                return;
            }

            // Active/Finished: compute from matches in date range
            var matches = LoadAllMatches()
                .Where(m => m.MatchDate >= _currentSeason.StartDate &&
                            m.MatchDate <= _currentSeason.EndDate)
                .ToList();

            // Points follow three for a win, one for a draw and none for a loss; for example,
            // results 2-1, 0-0 and 0-3 give 4 points, 2 scored, 4 conceded and 1 clean sheet.
            int actualPts = matches.Sum(m => m.GoalsFor > m.GoalsAgainst ? 3 :
                                              m.GoalsFor == m.GoalsAgainst ? 1 : 0);
            int actualGF = matches.Sum(m => m.GoalsFor);
            int actualGA = matches.Sum(m => m.GoalsAgainst);
            int actualCS = matches.Count(m => m.GoalsAgainst == 0);

            var t = _currentSeason.TeamTarget;
            SetTargetProgress(txtProgressPoints, pbPoints, txtProgressPointsPct, actualPts, t.Points, false);
            SetTargetProgress(txtProgressGoalsFor, pbGoalsFor, txtProgressGoalsForPct, actualGF, t.GoalsFor, false);
            // Goals against is the only card passed true for its final argument, which sets it
            // apart from the other three targets.
            SetTargetProgress(txtProgressGoalsAgainst, pbGoalsAgainst, txtProgressGoalsAgainstPct, actualGA, t.GoalsAgainst, true);
            SetTargetProgress(txtProgressCS, pbCS, txtProgressCSPct, actualCS, t.CleanSheets, false);
        }

        private void RefreshPlayerTargets()
        {
            if (_currentSeason == null)
            {
                lstPlayerTargets.ItemsSource = null;
                return;
            }

            // Build stats from team's season matches
            var matches = LoadAllMatches()
                .Where(m => m.MatchDate >= _currentSeason.StartDate &&
                            m.MatchDate <= _currentSeason.EndDate)
                .ToList();

            // Build per-player goals/assists from events
            var goalDict = new Dictionary<Guid, int>();
            var assistDict = new Dictionary<Guid, int>();

            foreach (var match in matches)
            {
                // A null Events list is replaced on the loaded match object itself, so the loop
                // below can rely on it.
                match.Events ??= new List<MatchEvent>();
                foreach (var ev in match.Events)
                {
                    // Event types are compared in lower case, so "Goal" and "GOAL" both count;
                    // events with an empty player Id are skipped.
                    var evType = ev.EventType?.ToLower() ?? "";
                    if (evType == "goal" && ev.PlayerId != Guid.Empty)
                        goalDict[ev.PlayerId] = goalDict.GetValueOrDefault(ev.PlayerId) + 1;
                    if (evType == "assist" && ev.PlayerId != Guid.Empty)
                        assistDict[ev.PlayerId] = assistDict.GetValueOrDefault(ev.PlayerId) + 1;
                }
            }

            // Clean sheets and goals conceded are team-wide totals, shown against individual
            // targets for goalkeepers and defenders.
            int teamCS = matches.Count(m => m.GoalsAgainst == 0);
            int teamGA = matches.Sum(m => m.GoalsAgainst);

            var rows = _currentSeason.PlayerTargets.Select(pt =>
            {
                // A target whose player is no longer listed shows as "Unknown" and has no
                // SourcePlayer, so double-clicking it does nothing.
                var player = Players.FirstOrDefault(p => p.Id == pt.PlayerId);
                int actualG = goalDict.GetValueOrDefault(pt.PlayerId);
                int actualA = assistDict.GetValueOrDefault(pt.PlayerId);
                bool isGKDef = pt.Position == "GK" || pt.Position == "DEF";
                // Integer division truncates and the value is capped at 100; for example, 3 goals
                // against a target of 4 shows 75%, and 5 against 4 shows 100%. A target of zero
                // shows "--".
                string goalsPct = pt.Goals > 0 ? $"{Math.Min(100, 100 * actualG / pt.Goals)}%" : "--";
                string assistsPct = pt.Assists > 0 ? $"{Math.Min(100, 100 * actualA / pt.Assists)}%" : "--";
                return new PlayerTargetRow
                {
                    PlayerName = player?.DisplayName ?? "Unknown",
                    Position = pt.Position,
                    GoalsDisplay = $"{actualG} / {pt.Goals}",
                    AssistsDisplay = $"{actualA} / {pt.Assists}",
                    CleanSheetsDisplay = isGKDef
                        ? (pt.CleanSheets >= 0 ? $"{teamCS} / {pt.CleanSheets}" : "--")
                        : "N/A",
                    GoalsConcededDisplay = isGKDef
                        ? (pt.GoalsConceded >= 0 ? $"{teamGA} / {pt.GoalsConceded}" : "--")
                        : "N/A",
                    GoalsPct = goalsPct,
                    AssistsPct = assistsPct,
                    SourceTarget = pt,
                    SourcePlayer = player
                };
            }).ToList();

            lstPlayerTargets.ItemsSource = rows;
        }

        private void LstPlayerTargets_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the editor only for rows whose player still exists, passing both the player
            // and the target being edited.
            if (lstPlayerTargets.SelectedItem is PlayerTargetRow row && row.SourcePlayer != null)
                OpenPlayerTargetEditor(row.SourcePlayer, row.SourceTarget);
        }
    }
}
