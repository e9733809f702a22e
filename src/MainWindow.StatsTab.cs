/*
 * Fills the statistics tab from JSON files on disk. Season files feed the season filter, the
 * roster feeds the player filter, and finished matches are reloaded on every refresh. Category
 * buttons set _currentStatCategory and toggle the three panels, and every filter change goes
 * through RefreshStats, which dispatches to the match, training or test view. The match view
 * narrows matches by the season's date range and by the player's presence, totals results and
 * goals, and caches scorer and card/clean-sheet rows for sorting. Export sends the roster,
 * training sessions, finished matches and test records to StatsExporter, limited to one player
 * when one is chosen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using ClosedXML.Excel;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Populates both filter combos and the header, then draws the current category once.
        /// </summary>
        private void InitStatsTab()
        {
            // If there is no season or no team name, the header shows "MY TEAM".
            var currentSeason = GetActiveSeason();

            if (txtStatsTeamName != null)
                txtStatsTeamName.Text = string.IsNullOrEmpty(currentSeason?.TeamName) ? "MY TEAM" : currentSeason.TeamName.ToUpperInvariant();

            // ── Combo Season: thêm season đang hoạt động mặc định ──
            if (cmbStatSeason != null)
            {
                // The handler is detached while the items are rebuilt and the index is set, so
                // these steps do not each fire RefreshStats. It is reattached afterwards, and
                // RefreshStats runs once at the end.
                cmbStatSeason.SelectionChanged -= CmbStatSeason_SelectionChanged;
                cmbStatSeason.Items.Clear();
                // Creating the folder first keeps GetFiles from throwing when no season has ever
                // been saved.
                if (!Directory.Exists(seasonPath)) Directory.CreateDirectory(seasonPath);

                // A file that cannot be read or parsed becomes null and is dropped, so one bad
                // file does not empty the list. The rest are sorted newest start date first.
                var seasons = Directory.GetFiles(seasonPath, "*.json")
                    .Select(f => { try { return System.Text.Json.JsonSerializer.Deserialize<Season>(File.ReadAllText(f)); } catch { return null; } })
                    .Where(s => s != null)
                    .OrderByDescending(s => s.StartDate)
                    .ToList();

                // Season hiện tại (Active mặc định)
                var current = seasons.FirstOrDefault(s => s.Status == SeasonStatus.Active)
                    ?? seasons.FirstOrDefault(s => s.Status != SeasonStatus.Finished)
                    ?? seasons.FirstOrDefault();

                // The current season takes index 0 and carries its Id in Tag. It is picked by the
                // same rule as GetActiveSeason: the Active season, else the first that is not
                // finished, else the newest. Its label falls back to the start year when the name
                // is empty.
                if (current != null)
                    cmbStatSeason.Items.Add(new ComboBoxItem
                    {
                        Content = (!string.IsNullOrEmpty(current.Name) ? current.Name : current.StartDate.Year.ToString()) + " (Current)",
                        Tag = current.Id
                    });

                // Các mùa năm khác
                cmbStatSeason.Items.Add("All Time");
                // "All Time" is added as a plain string, not a ComboBoxItem, so
                // GetFilteredMatchesBySeason's Tag test fails for it and returns every match. The
                // other seasons follow it, newest first.
                foreach (var s in seasons.Where(s => current == null || s.Id != current.Id))
                {
                    string seasonName = !string.IsNullOrEmpty(s.Name) ? s.Name : s.StartDate.Year.ToString();
                    cmbStatSeason.Items.Add(new ComboBoxItem { Content = seasonName, Tag = s.Id });
                }
                // With no season files, index 0 is "All Time", so the tab opens unfiltered.
                cmbStatSeason.SelectedIndex = 0;
                cmbStatSeason.SelectionChanged += CmbStatSeason_SelectionChanged;
            }

            // ── Combo Player: thêm "— All —" ──
            var allPlayer = new Player { FirstName = "— All", LastName = "Players —" };
            // The sentinel player is recognised later by its FirstName "— All", not by reference,
            // so it must stay first and keep that text.
            var playerList = new List<Player> { allPlayer };
            playerList.AddRange(Players);
            cmbStatPlayer.ItemsSource = playerList;
            cmbStatPlayer.SelectedIndex = 0;

            RefreshStats();
        }

        private void CmbStatSeason_SelectionChanged(object sender, SelectionChangedEventArgs e) => RefreshStats();

        /// <summary>
        /// Exports every finished match, regardless of the season selected in the combo.
        /// </summary>
        private void BtnExportExcel_Click(object sender, RoutedEventArgs e)
        {
        string teamName = GetActiveSeason()?.TeamName ?? "Team";
        var selPlayer = cmbStatPlayer.SelectedItem as FootballBoardV1.Models.Player;
        // A null player tells the exporter to include all players.
        var exportPlayer = (selPlayer != null && selPlayer.FirstName != "— All") ? selPlayer : null;
        StatsExporter.Export(Players.ToList(), LoadAllTrainingSessions(), LoadAllMatches(), _allTestRecords, teamName, exportPlayer);
    }

        /// <summary>
        /// Re-reads every season file on each call. It returns null when the folder is missing or
        /// holds no readable season.
        /// </summary>
        private Season GetActiveSeason()
        {
            if (!Directory.Exists(seasonPath)) return null;
            var seasons = Directory.GetFiles(seasonPath, "*.json")
                .Select(f => { try { return System.Text.Json.JsonSerializer.Deserialize<Season>(File.ReadAllText(f)); } catch { return null; } })
                .Where(s => s != null)
                .OrderByDescending(s => s.StartDate)
                .ToList();
            return seasons.FirstOrDefault(s => s.Status == SeasonStatus.Active)
                ?? seasons.FirstOrDefault(s => s.Status != SeasonStatus.Finished)
                ?? seasons.FirstOrDefault();
        }

        /// <summary>
        /// Returns finished matches inside the selected season, or all of them for "All Time".
        /// </summary>
        private List<Match> GetFilteredMatchesBySeason()
        {
            var matches = LoadAllMatches();
            // Tìm season được chọn từ combo
            if (cmbStatSeason?.SelectedItem is ComboBoxItem sel && sel.Tag is Guid seasonId)
            {
                // đọc lại season từ file để lấy StartDate/EndDate
                if (Directory.Exists(seasonPath))
                {
                    // The season is re-read from disk by Id. If its file was removed or no longer
                    // parses, the code falls through and returns every match.
                    var season = Directory.GetFiles(seasonPath, "*.json")
                        .Select(f => { try { return System.Text.Json.JsonSerializer.Deserialize<Season>(File.ReadAllText(f)); } catch { return null; } })
                        .Where(s => s != null)
                        .FirstOrDefault(s => s.Id == seasonId);
                    // Both ends of the range are inclusive, so a match dated exactly on StartDate
                    // or EndDate counts.
                    if (season != null)
                        return matches.Where(m => m.MatchDate >= season.StartDate && m.MatchDate <= season.EndDate).ToList();
                }
            }
            return matches; // All Time
        }

        /// <summary>
        /// The category comes from the button's Tag, and a missing Tag means "Matches".
        /// </summary>
        private void btnStatCategory_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                _currentStatCategory = btn.Tag?.ToString() ?? "Matches";
                // Reset màu tất cả
                foreach (var b in new[] { btnStatMatches, btnStatTraining, btnStatTests })
                {
                    // Every category button is reset to grey first. The clicked one is then
                    // painted blue, which leaves exactly one highlighted.
                    b.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(236, 240, 241));
                    b.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
                }
                // Active button
                btn.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(41, 128, 185));
                btn.Foreground = System.Windows.Media.Brushes.White;

                // Đổi panel hiển thị
                panelStatMatches.Visibility  = _currentStatCategory == "Matches"  ? Visibility.Visible : Visibility.Collapsed;
                // Only the panel whose name equals the category string is shown. A Tag outside the
                // three names hides all of them.
                panelStatTraining.Visibility = _currentStatCategory == "Training" ? Visibility.Visible : Visibility.Collapsed;
                panelStatTests.Visibility    = _currentStatCategory == "Tests"    ? Visibility.Visible : Visibility.Collapsed;

                RefreshStats();
            }
        }

        private void cmbStatPlayer_SelectionChanged(object sender, SelectionChangedEventArgs e) => RefreshStats();

        /// <summary>
        /// A category string that matches no case draws nothing.
        /// </summary>
        private void RefreshStats()
        {
            switch (_currentStatCategory)
            {
                case "Matches":  RefreshMatchStats(); break;
                case "Training": RefreshTrainingStats(); break;
                case "Tests":    RefreshTestStats(); break;
            }
        }

        // ── Đọc toàn bộ matches từ file ──────────────────────────────────────
        private List<Match> LoadAllMatches()
        {
            // A missing folder yields an empty list rather than an error.
            var result = new List<Match>();
            if (!Directory.Exists(matchesDataPath)) return result;
            foreach (string file in Directory.GetFiles(matchesDataPath, "*.json"))
                try
                {
                    var m = System.Text.Json.JsonSerializer.Deserialize<Match>(File.ReadAllText(file));
                    // Unfinished matches are excluded here, so every statistic and the export see
                    // only finished games. Unreadable files are skipped silently.
                    if (m != null && m.IsFinished) result.Add(m);
                }
                catch { }
            return result;
        }

        // ── Đọc toàn bộ training sessions từ file ───────────────────────────
        private List<TrainingSessionSave> LoadAllTrainingSessions()
        {
            // Unlike matches, training sessions are not filtered by any status.
            var result = new List<TrainingSessionSave>();
            if (!Directory.Exists(trainingDataPath)) return result;
            foreach (string file in Directory.GetFiles(trainingDataPath, "*.json"))
                try
                {
                    var s = System.Text.Json.JsonSerializer.Deserialize<TrainingSessionSave>(File.ReadAllText(file));
                    if (s != null) result.Add(s);
                }
                catch { }
            return result;
        }

        // ── Tab Matches ───────────────────────────────────────────────────────
        private void RefreshMatchStats()
        {
            // This guard returns early when the tab's controls have not been created yet.
            if (txtStatMatchesPlayed == null) return;
            var matches = GetFilteredMatchesBySeason();
            // Ensure all loaded matches have non-null lists
            foreach (var m in matches)
            {
                // Null lists are replaced by empty ones so that the Contains calls and event loops
                // below cannot throw. Only the freshly loaded copies are changed.
                m.StartingLineupIds ??= new();
                m.SubstitutesIds    ??= new();
                m.Events            ??= new();
            }

            var selPlayer   = cmbStatPlayer.SelectedItem as Player;
            // A null filterPlayer means all players.
            var filterPlayer = (selPlayer != null && selPlayer.FirstName != "— All") ? selPlayer : null;

            // Filter by selected player — count only matches where player had playing time
            if (filterPlayer != null)
                matches = matches
                    .Where(m => m.StartingLineupIds.Contains(filterPlayer.Id) || m.SubstitutesIds.Contains(filterPlayer.Id))
                    .ToList();

            // Results are from the team's side, so 2–1 is a win, 1–1 a draw and 0–3 a loss.
            int wins   = matches.Count(m => m.GoalsFor  > m.GoalsAgainst);
            int draws  = matches.Count(m => m.GoalsFor == m.GoalsAgainst);
            int losses = matches.Count(m => m.GoalsFor  < m.GoalsAgainst);
            int gFor   = matches.Sum(m => m.GoalsFor);
            int gAg    = matches.Sum(m => m.GoalsAgainst);
            int gDiff  = gFor - gAg;
            // A team clean sheet is any match with nothing conceded, which includes a 0–0 draw.
            int cleanSheets = matches.Count(m => m.GoalsAgainst == 0);

            // With a player selected, every total below counts only matches where that player was
            // in the starting lineup or among the substitutes.
            txtStatMatchesPlayed.Text = matches.Count.ToString();
            txtStatWins.Text          = wins.ToString();
            txtStatLosses.Text        = losses.ToString();
            txtStatDraws.Text         = draws.ToString();
            txtStatGoalsFor.Text      = gFor.ToString();
            txtStatGoalsAgainst.Text  = gAg.ToString();
            if (txtStatCleanSheets != null) txtStatCleanSheets.Text = cleanSheets.ToString();
            if (txtStatGoalDiff != null)
            {
                // For example, 5 scored and 7 conceded shows "-2" in red, while an even record
                // shows "+0" in green.
                txtStatGoalDiff.Text       = (gDiff >= 0 ? "+" : "") + gDiff;
                txtStatGoalDiff.Foreground = new System.Windows.Media.SolidColorBrush(gDiff >= 0
                    ? System.Windows.Media.Color.FromRgb(39, 174, 96)
                    : System.Windows.Media.Color.FromRgb(192, 57, 43));
            }
            // Matches of any other type count toward matches played but appear in none of these
            // three lines.
            txtStatLeague.Text   = matches.Count(m => m.Type == Models.MatchType.League).ToString() + " matches";
            txtStatCup.Text      = matches.Count(m => m.Type == Models.MatchType.Cup).ToString()    + " matches";
            txtStatFriendly.Text = matches.Count(m => m.Type == Models.MatchType.Friendly).ToString()+ " matches";

            // The log lists the same filtered matches, newest first.
            lstStatMatchLog.ItemsSource = matches
                .OrderByDescending(m => m.MatchDate)
                .Select(m => new MatchLogRow
                {
                    MatchDate      = m.MatchDate,
                    Opponent       = m.Opponent,
                    Type           = m.Type.ToString(),
                    ResultDisplay  = $"{m.GoalsFor} – {m.GoalsAgainst}"
                })
                .ToList();

            // ── Scorers & Key Passers from MatchEvent ───────────────────
            var goalDict = new Dictionary<Guid, (int goals, int assists, int keyPasses)>();
            // Holds yellow and red card counts per player.
            var cardDict = new Dictionary<Guid, (int yellow, int red)>();

            foreach (var match in matches)
            {
                foreach (var ev in match.Events)
                {
                    // Event types are lowercased, so "Goal" and "GOAL" both count. A null type
                    // becomes empty and matches nothing.
                    string et = ev.EventType?.ToLower() ?? "";
                    // Events without a player id are ignored for every tally.
                    if (ev.PlayerId == Guid.Empty) continue;
                    if (et == "goal")
                    {
                        // A player seen for the first time gets (0,0,0) from GetValueOrDefault, so
                        // their first goal is stored as (1,0,0).
                        var cur = goalDict.GetValueOrDefault(ev.PlayerId);
                        goalDict[ev.PlayerId] = (cur.goals + 1, cur.assists, cur.keyPasses);
                    }
                    else if (et == "assist")
                    {
                        var cur = goalDict.GetValueOrDefault(ev.PlayerId);
                        goalDict[ev.PlayerId] = (cur.goals, cur.assists + 1, cur.keyPasses);
                    }
                    else if (et == "key pass")
                    {
                        var cur = goalDict.GetValueOrDefault(ev.PlayerId);
                        goalDict[ev.PlayerId] = (cur.goals, cur.assists, cur.keyPasses + 1);
                    }
                    else if (et == "card")
                    {
                        var cur = cardDict.GetValueOrDefault(ev.PlayerId);
                        // A card counts as red when the text before the name (up to the first
                        // ':') contains "Red" in any case. Anything else, including null Details,
                        // counts as yellow.
                        bool isRed = ev.Details?.Split(':')[0].Contains("Red", StringComparison.OrdinalIgnoreCase) == true;
                        cardDict[ev.PlayerId] = isRed ? (cur.yellow, cur.red + 1) : (cur.yellow + 1, cur.red);
                    }
                }
            }

            // Clean sheets per player — GK and defenders in the starting lineup
            var cleanSheetDict = new Dictionary<Guid, int>();
            foreach (var match in matches)
            {
                // Only shutouts give defenders and goalkeepers credit.
                if (match.GoalsAgainst != 0) continue;
                foreach (var pid in (match.StartingLineupIds ?? new List<Guid>()))
                {
                    // Lineup ids not found in the current roster are skipped.
                    var p = Players.FirstOrDefault(pl => pl.Id == pid);
                    if (p == null) continue;
                    // Roles are matched as substrings of the uppercased label, so "lwb" becomes
                    // "LWB" and counts through "WB", and the roster's "Goalkeeper" counts too.
                    string role = (p.RoleLabel ?? "").ToUpperInvariant();
                    bool isDefOrGk = role.Contains("GK") || role.Contains("GOALKEEPER") || role.Contains("CB") || role.Contains("LB")
                                  || role.Contains("RB") || role.Contains("WB") || role.Contains("DEF")
                                  || role.Contains("BACK");
                    if (isDefOrGk)
                        cleanSheetDict[pid] = cleanSheetDict.GetValueOrDefault(pid) + 1;
                }
            }

            // Store cached rows
            _cachedScorerRows = goalDict
                .Where(kv => filterPlayer == null || kv.Key == filterPlayer.Id)
                .Select(kv => {
                    // An event player missing from the roster is shown as "Unknown" rather than
                    // dropped.
                    var pl = Players.FirstOrDefault(p => p.Id == kv.Key);
                    return new ScorerStatRow { PlayerName = pl?.DisplayName ?? "Unknown", Goals = kv.Value.goals, Assists = kv.Value.assists, KeyPasses = kv.Value.keyPasses };
                }).ToList();

            _cachedCardRows = cardDict
                .Where(kv => filterPlayer == null || kv.Key == filterPlayer.Id)
                .Select(kv => {
                    var pl = Players.FirstOrDefault(p => p.Id == kv.Key);
                    // A player with cards but no clean sheets shows "—" instead of 0.
                    cleanSheetDict.TryGetValue(kv.Key, out int cs);
                    string csDisplay = cs > 0 ? cs.ToString() : "—";
                    return new CardStatRow { PlayerName = pl?.DisplayName ?? "Unknown", Yellow = kv.Value.yellow, Red = kv.Value.red, CleanSheets = csDisplay };
                }).ToList();

            // Add GK/DEF players with clean sheets who have no cards
            foreach (var kv in cleanSheetDict)
            {
                // Clean-sheet players without cards are added with zero cards. This way each
                // player appears at most once in the card table.
                if (!cardDict.ContainsKey(kv.Key) &&
                    (filterPlayer == null || kv.Key == filterPlayer.Id))
                {
                    var pl = Players.FirstOrDefault(p => p.Id == kv.Key);
                    // Unlike the scorer rows, ids not in the roster are left out here.
                    if (pl != null) _cachedCardRows.Add(new CardStatRow
                    {
                        PlayerName   = pl.DisplayName,
                        Yellow       = 0,
                        Red          = 0,
                        CleanSheets  = kv.Value.ToString()
                    });
                }
            }

            // Sorting runs on the freshly cached rows, and the shot map receives the same season-
            // and player-filtered matches.
            ApplyScorerSort(); ApplyDiscSort();
            RefreshShotMap(matches, filterPlayer);
        }
    }
}
