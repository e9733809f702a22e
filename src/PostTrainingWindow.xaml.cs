/*
 * Records how a training session went: one row per squad player with Present, a 0–10 rating and a
 * comment. Saving writes the caller's session snapshot, now holding one attendance entry per row
 * and the number present, as indented JSON in the sessions folder: under the given file name, or
 * as a new Session_<date>_<6 hex>.json when none is given. The statistics tab and the Excel export
 * read the ratings and attendance back from there.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;

namespace FootballBoardV1
{
    public partial class PostTrainingWindow : Window
    {
        private readonly ObservableCollection<PlayerAttendanceViewModel> _players;
        private readonly TrainingSessionSave _session;
        private readonly string _sessionsFolder;
        private readonly string _fileName;

        public PostTrainingWindow(ObservableCollection<PlayerAttendanceViewModel> players, TrainingSessionSave session,
            string sessionsFolder, string fileName)
        {
            InitializeComponent();
            _players = players;
            _session = session;
            _sessionsFolder = sessionsFolder;
            _fileName = fileName;
            txtTitle.Text = $"Training {session.Date}  {session.SessionType}".TrimEnd();
            lstAttendance.ItemsSource = players;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Name is the row's Nickname, which is the last name for players without one.
                _session.Players = _players.Select(p => p.ToAttend()).ToList();
                _session.PlayerCount = _players.Count(p => p.Present);

                Directory.CreateDirectory(_sessionsFolder);
                // Named the way btnSaveSession_Click names its files, so several sessions can
                // share a date.
                string fileName = !string.IsNullOrEmpty(_fileName) ? _fileName : TrainingSessionSave.NewFileName(_session.Date);
                string json = JsonSerializer.Serialize(_session, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(Path.Combine(_sessionsFolder, fileName), json);

                MessageBox.Show($"Training saved. {_session.PlayerCount}/{_players.Count} players present.", "Saved", MessageBoxButton.OK, MessageBoxImage.Information);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Save failed: " + ex.Message);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) => Close();
    }
}
