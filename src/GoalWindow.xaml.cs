/*
 * Collects how a goal was scored. The caller passes the players on the pitch and, after a true
 * DialogResult, reads IsOpponentGoal, Scorer and Assistant. Choosing the opponent closes the
 * dialog at once and leaves Scorer and Assistant null. Choosing the home side reveals the scoring
 * section, and confirming closes the dialog only once a scorer is picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class GoalWindow : Window
    {
        public Player Scorer { get; private set; }
        public Player Assistant { get; private set; }
        public bool IsOpponentGoal { get; private set; }

        public GoalWindow(List<Player> playersOnPitch, string ourTeamName = "OUR TEAM", string opponentName = "OPPONENT")
        {
            InitializeComponent();
            BtnUs.Content = ourTeamName.ToUpper();
            BtnOpponent.Content = opponentName.ToUpper();

            // Both combo boxes bind the same list, ordered by JerseyNumber ascending.
            var sorted = playersOnPitch.OrderBy(p => p.JerseyNumber).ToList();
            ComboScorer.ItemsSource = sorted;
            ComboAssistant.ItemsSource = sorted;
        }

        private void BtnUs_Click(object sender, RoutedEventArgs e)
        {
            IsOpponentGoal = false;
            ScoringSection.Visibility = Visibility.Visible;
            BtnUs.BorderBrush = System.Windows.Media.Brushes.Yellow;
            BtnUs.BorderThickness = new Thickness(3);
            BtnOpponent.BorderThickness = new Thickness(0);
        }

        private void BtnOpponent_Click(object sender, RoutedEventArgs e)
        {
            IsOpponentGoal = true;
            DialogResult = true; // Legit instant close for Opponent
        }

        private void CheckAssist_Changed(object sender, RoutedEventArgs e)
        {
            // AssistSection is checked for null in case this handler runs before the field is
            // assigned during XAML loading.
            if (AssistSection != null)
                AssistSection.Visibility = CheckAssist.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (ComboScorer.SelectedItem == null)
            {
                MessageBox.Show("Please select a scorer!");
                return;
            }

            Scorer = (Player)ComboScorer.SelectedItem;
            // Assistant is null when the box is unchecked, or when it is checked but no assistant
            // was selected.
            Assistant = CheckAssist.IsChecked == true ? (Player)ComboAssistant.SelectedItem : null;
            DialogResult = true;
        }
    }
}
