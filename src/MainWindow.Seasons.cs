/*
 * Runs the season lifecycle behind the main window: saving settings and team targets, seeding
 * per-player targets, starting, finishing and replacing a season, and editing one player's target.
 * Every handler works on the shared _currentSeason field, persists it with SaveCurrentSeason and
 * then redraws. The expected order is save settings first, then start (which locks targets), then
 * finish (which totals the matches dated inside the season), then new season. Player target edits
 * are refused while the season is Active.
 */
using System;
using System.Linq;
using FootballBoardV1.Models;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
namespace FootballBoardV1
{
public partial class MainWindow : Window
{
    private void BtnEditPlayerTarget_Click(object sender, RoutedEventArgs e)
    {
        // The row comes from the button's Tag, and rows without a SourcePlayer are ignored.
        if (sender is Button btn && btn.Tag is PlayerTargetRow r && r.SourcePlayer != null)
            OpenPlayerTargetEditor(r.SourcePlayer, r.SourceTarget);
    }

    private void OpenPlayerTargetEditor(Player player, PlayerTarget existing)
    {
        if (_currentSeason == null) return;
        if (_currentSeason.Status == SeasonStatus.Active)
        {
            MessageBox.Show("The season is Active — player targets are locked." +
                Environment.NewLine + Environment.NewLine +
                "Finish the season or set it back to Setup to edit targets.",
                "Targets Locked", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        var dlg = new PlayerTargetWindow(player, existing) { Owner = this };
        if (dlg.ShowDialog() == true && dlg.Result != null)
        {
            // Removing before adding keeps at most one target per player, so an edit replaces the
            // old target instead of duplicating it.
            _currentSeason.PlayerTargets.RemoveAll(t => t.PlayerId == player.Id);
            _currentSeason.PlayerTargets.Add(dlg.Result);
            SaveCurrentSeason();
            RefreshPlayerTargets();
        }
    }

    private void btnSaveSeason_Click(object sender, RoutedEventArgs e)
    {
        if (_currentSeason == null)
            _currentSeason = new Season { Id = Guid.NewGuid() };
        _currentSeason.TeamName = txtSeasonTeamName.Text.Trim();
        _currentSeason.Name = txtSeasonName.Text.Trim();
        // A blank start date becomes today, and a blank end date becomes nine months from today.
        _currentSeason.StartDate = dpSeasonStart.SelectedDate ?? DateTime.Today;
        _currentSeason.EndDate = dpSeasonEnd.SelectedDate ?? DateTime.Today.AddMonths(9);
        // Each save builds a new TeamTarget, and a box that fails to parse as a whole number takes
        // its default; for example, a blank points box gives 60.
        _currentSeason.TeamTarget = new TeamTarget
        {
            TotalMatches = int.TryParse(txtTargetMatches.Text, out var m) ? m : 30,
            Points = int.TryParse(txtTargetPoints.Text, out var p) ? p : 60,
            GoalsFor = int.TryParse(txtTargetGoalsFor.Text, out var gf) ? gf : 50,
            GoalsAgainst = int.TryParse(txtTargetGoalsAgainst.Text, out var ga) ? ga : 30,
            CleanSheets = int.TryParse(txtTargetCleanSheets.Text, out var cs) ? cs : 12
        };

        // Preserve existing player targets (don't delete manually entered data)
        var existingTargets = _currentSeason.PlayerTargets.ToDictionary(pt => pt.PlayerId);
        // Rebuilds the list from the current Players. Stored targets are kept, new players get
        // defaults, and targets for players no longer listed are dropped. ToDictionary needs
        // unique PlayerIds, which the editor's remove-then-add keeps.
        _currentSeason.PlayerTargets = Players.Select(p =>
        {
            if (existingTargets.TryGetValue(p.Id, out var existing)) return existing;

            // Normalize role label for position determination
            string pos = (p.RoleLabel ?? "MID").ToUpper();
            // The roster's word labels are placed by keyword: "Central Defender" and "Back" are DEF,
            // "Central Midfielder" and "No. 10 / Attacking Midfielder" MID. Otherwise the first
            // letter decides: a null label counts as MID, and any label not starting with G, D or
            // M becomes FWD.
            if (pos.StartsWith("G")) pos = "GK";
            else if (pos.StartsWith("D") || pos.Contains("DEFENDER") || pos.Contains("BACK")) pos = "DEF";
            else if (pos.StartsWith("M") || pos.Contains("MIDFIELDER")) pos = "MID";
            else pos = "FWD";

            bool isDefGk = pos == "GK" || pos == "DEF";

            // Defender-specific defaults by role (CB or Central Defender; LB/RB/WB or Back)
            string roleUpper = (p.RoleLabel ?? "").ToUpperInvariant();
            bool isCenterBack = roleUpper.Contains("CB") || roleUpper.Contains("CENTRAL DEFENDER");
            bool isSidelineBack = roleUpper.Contains("LB") || roleUpper.Contains("RB") || roleUpper.Contains("WB") || roleUpper.Contains("BACK");
            // These role defaults only take effect when the position is DEF. For example, "D-LB"
            // gives 1 goal and 3 assists, while a DEF label without those keywords, such as
            // "Defensive Midfielder", gives 2 goals and 3 assists.
            int defaultGoals = isCenterBack ? 1 : (isSidelineBack ? 1 : 2);
            int defaultAssists = isCenterBack ? 1 : (isSidelineBack ? 3 : 3);
            // Midfielders get 5 goals and forwards 10, both with 3 assists. Both get -1 instead of
            // clean sheet and goals conceded targets.
            return new PlayerTarget
            {
                PlayerId = p.Id,
                Position = pos,
                Goals = pos == "GK" ? 0 : pos == "DEF" ? defaultGoals : pos == "MID" ? 5 : 10,
                Assists = pos == "GK" ? 0 : pos == "DEF" ? defaultAssists : 3,
                CleanSheets = isDefGk ? 10 : -1,
                GoalsConceded = isDefGk ? 30 : -1
            };
        }).ToList();

        SaveCurrentSeason();
        RefreshSeasonUI();
        MessageBox.Show("Season settings saved!", "Saved", MessageBoxButton.OK, MessageBoxImage.Information);
    }

    private void btnStartSeason_Click(object sender, RoutedEventArgs e)
    {
        if (_currentSeason == null) { MessageBox.Show("Save settings first."); return; }
        if (string.IsNullOrWhiteSpace(_currentSeason.Name)) { MessageBox.Show("Enter a season name."); return; }
        if (MessageBox.Show($"Start season '{_currentSeason.Name}'? Targets cannot be changed after this.",
            "Start Season", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        // From here, OpenPlayerTargetEditor refuses edits.
        _currentSeason.Status = SeasonStatus.Active;
        SaveCurrentSeason();
        RefreshSeasonUI();
    }

    private void btnFinishSeason_Click(object sender, RoutedEventArgs e)
    {
        if (_currentSeason == null) return;
        if (MessageBox.Show("Finish the season? Stats will be archived.", "Finish Season", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        // The date range includes both the start and end boundaries.
        var allMatches = LoadAllMatches().Where(m => m.MatchDate >= _currentSeason.StartDate && m.MatchDate <= _currentSeason.EndDate).ToList();
        // A win scores 3, a draw 1 and a loss 0; for example, results of 2-1, 1-1 and 0-2 total 4
        // points. A clean sheet is any match with nothing conceded, including 0-0.
        _currentSeason.FinalPoints = allMatches.Sum(m => m.GoalsFor > m.GoalsAgainst ? 3 : (m.GoalsFor == m.GoalsAgainst ? 1 : 0));
        _currentSeason.FinalGoalsFor = allMatches.Sum(m => m.GoalsFor);
        _currentSeason.FinalGoalsAgainst = allMatches.Sum(m => m.GoalsAgainst);
        _currentSeason.FinalCleanSheets = allMatches.Count(m => m.GoalsAgainst == 0);
        _currentSeason.Status = SeasonStatus.Finished;
        SaveCurrentSeason();
        RefreshSeasonUI();
    }

    private void btnNewSeason_Click(object sender, RoutedEventArgs e)
    {
        if (MessageBox.Show("Create a new season? Previous season data is preserved.", "New Season", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        // Only the team name carries over; the dates reset to today plus nine months, and the new
        // object replaces the current one before it is saved.
        _currentSeason = new Season { TeamName = _currentSeason?.TeamName ?? "", StartDate = DateTime.Today, EndDate = DateTime.Today.AddMonths(9) };
        SaveCurrentSeason();
        RefreshSeasonUI();
    }
}
}
