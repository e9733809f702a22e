/*
 * Shows one player's profile, read-only: the details the roster's detail panel shows, then the
 * player's match figures from the finished matches passed in (appearances in the starting lineup
 * or on the bench; goals, assists, key passes and cards from events with the player's Id) and
 * training figures from the saved sessions, which list players by nickname, or by last name when
 * there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class PlayerProfileWindow : Window
    {
        public PlayerProfileWindow(Player player, List<Match> matches, List<TrainingSessionSave> sessions)
        {
            InitializeComponent();
            Title = "Profile — " + player.DisplayName;
            txtName.Text = $"#{player.JerseyNumber}  {player.FullName}";
            txtNickname.Text = string.IsNullOrEmpty(player.Nickname) ? "" : "\"" + player.Nickname + "\"";

            AddRow(GridDetails, "Position", player.FullPosition);
            AddRow(GridDetails, "Status", player.Status.ToString());
            AddRow(GridDetails, "Strong foot", !string.IsNullOrEmpty(player.PreferredFootLabel) ? player.PreferredFootLabel : player.PreferredFoot.ToString());
            AddRow(GridDetails, "Age", player.DateOfBirth != default ? $"{player.Age} yrs" : "—");
            AddRow(GridDetails, "Height", player.Height > 0 ? $"{player.Height:F0} cm" : "—");
            AddRow(GridDetails, "Weight", player.Weight > 0 ? $"{player.Weight:F0} kg" : "—");
            AddRow(GridDetails, "Last physical", player.LastPhysicalUpdate != default ? player.LastPhysicalUpdate.ToString("dd MMM yyyy") : "—");
            AddRow(GridDetails, "Phone", string.IsNullOrEmpty(player.Phone) ? "—" : player.Phone);
            AddRow(GridDetails, "Email", string.IsNullOrEmpty(player.Email) ? "—" : player.Email);
            AddRow(GridDetails, "Parent contact", string.IsNullOrEmpty(player.ParentContact) ? "—" : player.ParentContact);

            // A match counts as an appearance when the player is listed to start or on the bench.
            int apps = matches.Count(m => (m.StartingLineupIds?.Contains(player.Id) ?? false)
                                          || (m.SubstitutesIds?.Contains(player.Id) ?? false));
            var events = matches.SelectMany(m => m.Events ?? new List<MatchEvent>())
                                .Where(ev => ev.PlayerId == player.Id).ToList();
            var cards = events.Where(ev => ev.EventType == "Card").ToList();
            // A card is red when the text before the name says "Red" in any case, as the discipline
            // table reads it.
            int reds = cards.Count(ev => ev.Details?.Split(':')[0].Contains("Red", StringComparison.OrdinalIgnoreCase) == true);
            AddRow(GridMatches, "Appearances", apps.ToString());
            AddRow(GridMatches, "Goals", events.Count(ev => ev.EventType == "Goal").ToString());
            AddRow(GridMatches, "Assists", events.Count(ev => ev.EventType == "Assist").ToString());
            AddRow(GridMatches, "Key passes", events.Count(ev => ev.EventType == "Key Pass").ToString());
            AddRow(GridMatches, "Yellow cards", (cards.Count - reds).ToString());
            AddRow(GridMatches, "Red cards", reds.ToString());

            // Sessions list players by Name: the nickname, or the last name when there is none.
            string nick = string.IsNullOrEmpty(player.Nickname) ? player.LastName : player.Nickname;
            var entries = sessions.Select(s => s.Players?.FirstOrDefault(pl => pl.Name.Equals(nick, StringComparison.OrdinalIgnoreCase)))
                                  .Where(a => a != null).Select(a => a!).ToList();
            var ratings = entries.Where(a => a.Attended && a.Rating > 0).Select(a => a.Rating).ToList();
            AddRow(GridTraining, "Sessions attended", $"{entries.Count(a => a.Attended)} / {entries.Count}");
            AddRow(GridTraining, "Average rating", ratings.Any() ? ratings.Average().ToString("F1") : "—");
        }

        /// <summary>
        /// Appends one label and value pair as a new row of the given two-column grid.
        /// </summary>
        private static void AddRow(Grid grid, string label, string value)
        {
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var lbl = new TextBlock { Text = label, Foreground = System.Windows.Media.Brushes.Gray, Margin = new Thickness(0, 2, 0, 2) };
            var val = new TextBlock { Text = value, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 2, 0, 2), TextWrapping = TextWrapping.Wrap };
            Grid.SetRow(lbl, row);
            Grid.SetRow(val, row);
            Grid.SetColumn(val, 1);
            grid.Children.Add(lbl);
            grid.Children.Add(val);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e) => Close();
    }
}
