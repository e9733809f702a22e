/*
 * Asks which side an event belongs to. For CARD, KEY PASS and CHANCE credited to our team, it also
 * asks which player and which card. The caller reads IsOpponent, SelectedPlayer and CardType once
 * the dialog returns true. The opponent button always closes at once, so opponent events carry no
 * player.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class EventWindow : Window
    {
        private string _actionType;

        public bool IsOpponent { get; private set; }
        public Player SelectedPlayer { get; private set; }
        public string CardType { get; private set; }


        public EventWindow(string actionType, List<Player> players, string ourTeamName)
        {
            InitializeComponent();
            _actionType = actionType;

            txtTitle.Text = actionType;
            BtnUs.Content = ourTeamName;
            ComboPlayers.ItemsSource = players;

           
            // The card picker sits inside PlayerSection, so it only appears after our team is
            // chosen.
            CardSection.Visibility = actionType == "CARD" ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BtnUs_Click(object sender, RoutedEventArgs e)
        {
            IsOpponent = false;

            if (  _actionType=="CARD" || _actionType == "KEY PASS" || _actionType=="CHANCE")
            {
                PlayerSection.Visibility = Visibility.Visible;
            }
            else
            {
                DialogResult = true;
            }
        }

        private void BtnOpponent_Click(object sender, RoutedEventArgs e)
        {
            IsOpponent = true;
            DialogResult = true;  
        }

        /// <summary>
        /// The last click wins, and CardType stays null if neither card button is pressed.
        /// </summary>
        private void Card_Click(object sender, RoutedEventArgs e)
        {
            // يحفظ نوع الكارت (YELLOW أو RED)
            CardType = ((Button)sender).Content.ToString();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            
            // This is null when no player was picked, because confirming does not require a
            // selection.
            SelectedPlayer = (Player)ComboPlayers.SelectedItem;
            DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
          
            this.Close();
        }
    }
}
