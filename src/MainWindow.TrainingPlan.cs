/*
 * Handles the main window's planning actions. It groups expected players into position lists,
 * keeps up to three drills in each of four phase collections, and builds a TrainingSessionSave
 * snapshot from the form fields and those collections. The snapshot either goes to the
 * post-training window or is written as an indented JSON file under dataPath's Sessions folder.
 * All handlers share the instance collections (_expectedPlayers, the four exercise lists,
 * _attendancePlayers, _injuries). The post-training handler rebuilds attendance, the save handler
 * reads whatever attendance is current, and the new-training handler clears everything back to
 * defaults.
 */
#nullable enable
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns a map from display group to lines like "#7 Leo", in jersey order. Groups with no
        /// players are left out, so a caller never sees an empty list.
        /// </summary>
        private static Dictionary<string, List<string>> BuildPlayersByRole(List<PlayerExpectedViewModel> players)
        {
            var result = new Dictionary<string, List<string>>();
            // Defender appears twice because the key, not the role, picks the filter. Defenders
            // are split into CB and FB by their Side value. The array order is also the order in
            // which keys are inserted into the result.
            var roleMapping = new[]
            {
                (PlayerRole.Goalkeeper, "Goalkeeper"),
                (PlayerRole.Defender, "CB"),
                (PlayerRole.Defender, "FB"),
                (PlayerRole.Midfielder, "Midfielder"),
                (PlayerRole.Winger, "Winger"),
                (PlayerRole.Forward, "Forward")
            };

            foreach (var (role, key) in roleMapping)
            {
                IEnumerable<PlayerExpectedViewModel> filtered;
                // A defender whose Side is "Center", null or empty goes to CB, and one with "Left"
                // or "Right" goes to FB. A defender with any other Side value appears in neither
                // group.
                if (role == PlayerRole.Defender && key == "CB")
                {
                    // Center-back: role == Defender AND (Side == "Center" OR side is empty)
                    filtered = players.Where(p => p.Role == PlayerRole.Defender && (p.Side == "Center" || string.IsNullOrEmpty(p.Side)));
                }
                else if (role == PlayerRole.Defender && key == "FB")
                {
                    // Full-back: role == Defender AND (Side == "Left" OR Side == "Right")
                    filtered = players.Where(p => p.Role == PlayerRole.Defender && (p.Side == "Left" || p.Side == "Right"));
                }
                else
                {
                    // The role != Defender check stops this generic branch from matching
                    // defenders, which are grouped only by the CB and FB branches above.
                    filtered = players.Where(p => p.Role == role && role != PlayerRole.Defender);
                }

                // Sorting happens before formatting, so numbers compare as ints. Players #2, #10
                // and #4 come out as "#2 …", "#4 …", "#10 …", not in string order.
                var ordered = filtered.OrderBy(p => p.JerseyNumber)
                                      .Select(p => $"#{p.JerseyNumber} {p.Nickname}")
                                      .ToList();

                // Skipping empty results is what keeps absent positions out of the dictionary.
                if (ordered.Any())
                    result[key] = ordered;
            }

            return result;
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Sets the flag on every expected player. Items.Refresh then re-reads all items so the
            // list shows the new state.
            foreach (var p in _expectedPlayers)
                p.IsExpected = true;
            lstExpectedPlayers.Items.Refresh();
        }

        private void btnSelectNone_Click(object sender, RoutedEventArgs e)
        {
            foreach (var p in _expectedPlayers)
                p.IsExpected = false;
            lstExpectedPlayers.Items.Refresh();
        }

        private void btnAddExercise_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag names the phase. A missing Tag or an unknown value falls
            // back to "Main". The same tag selects both the bucket and the TrainingPhase, so the
            // two always agree.
            string tag = (sender as Button)?.Tag?.ToString() ?? "Main";

            // Phase-specific bucket collections
            ObservableCollection<ExerciseViewModel> bucket = GetPhaseExercises(tag);

            // The three-drill cap is checked before the editor opens, so a full phase never shows
            // the dialog.
            if (bucket.Count >= 3)
            {
                MessageBox.Show("Maximum 3 exercises per phase.", "Limit reached");
                return;
            }

            TrainingPhase phase = tag switch
            {
                "WarmUp" => TrainingPhase.WarmUp,
                "Preparatory" => TrainingPhase.Preparatory,
                "CoolDown" => TrainingPhase.CoolDown,
                _ => TrainingPhase.Main
            };

            var win = new ExerciseEditorWindow(phase, null) { Owner = this };
            // A drill is added only when the dialog returns true and produced a ResultExercise.
            // Source keeps the edited object itself, and PhaseTag keeps the raw tag that chose the
            // bucket.
            if (win.ShowDialog() == true && win.ResultExercise != null)
            {
                AddExerciseRow(bucket, win.ResultExercise, tag);
            }
        }

        /// <summary>
        /// The exercise list of the phase a Tag names; any other value means the main phase.
        /// </summary>
        private ObservableCollection<ExerciseViewModel> GetPhaseExercises(string tag) => tag switch
        {
            "WarmUp" => _warmUpExercises,
            "Preparatory" => _prepExercises,
            "CoolDown" => _coolExercises,
            _ => _mainExercises
        };

        /// <summary>
        /// Adds an exercise to a phase's list as a row that keeps the exercise itself as Source and
        /// the tag that chose the list as PhaseTag.
        /// </summary>
        private static void AddExerciseRow(ObservableCollection<ExerciseViewModel> bucket, Exercise ex, string tag)
        {
            bucket.Add(new ExerciseViewModel
            {
                Id = ex.Id,
                Name = ex.Title,
                Category = ex.Category,
                DurationMinutes = ex.DurationMinutes,
                Source = ex,
                PhaseTag = tag
            });
        }

        /// <summary>
        /// Adds a drill saved in the drill editor's library to the phase the button's Tag names,
        /// under the same three-per-phase cap as a new drill.
        /// </summary>
        private void btnLoadFromLibrary_Click(object sender, RoutedEventArgs e)
        {
            string tag = (sender as Button)?.Tag?.ToString() ?? "Main";
            var bucket = GetPhaseExercises(tag);
            if (bucket.Count >= 3)
            {
                MessageBox.Show("Maximum 3 exercises per phase.", "Limit reached");
                return;
            }

            // One JSON file per exercise.
            var library = LoadJsonFolder<Exercise>(ExerciseEditorWindow.LibraryPath);
            if (!library.Any())
            {
                MessageBox.Show("The exercise library is empty. Save a drill to the library from the drill editor first.", "Library");
                return;
            }

            var picked = ShowExercisePickerPopup(library.OrderBy(x => x.Title).ToList());
            if (picked != null) AddExerciseRow(bucket, picked, tag);
        }

        /// <summary>
        /// Opens a modal list with one button per library drill. Clicking a button records that
        /// drill and closes the window. Closing it any other way returns null.
        /// </summary>
        private Exercise? ShowExercisePickerPopup(List<Exercise> library)
        {
            Exercise? result = null;
            var win = new Window
            {
                Title = "Exercise Library",
                Width = 320, SizeToContent = SizeToContent.Height, MaxHeight = 500,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this, ResizeMode = ResizeMode.NoResize,
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(26, 37, 47))
            };
            var sp = new StackPanel { Margin = new Thickness(12) };
            sp.Children.Add(new TextBlock { Text = "Select a drill", Foreground = System.Windows.Media.Brushes.White,
                FontWeight = FontWeights.Bold, FontSize = 13, Margin = new Thickness(0, 0, 0, 10) });
            foreach (var ex in library)
            {
                var btn = new Button
                {
                    Content = $"{ex.Title}   ({ex.Category}, {ex.DurationMinutes} min)",
                    Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(15, 52, 96)),
                    Foreground = System.Windows.Media.Brushes.White,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(0, 0, 0, 4),
                    Padding = new Thickness(10, 7, 10, 7),
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                // The closure captures this loop's ex, so each button returns its own drill.
                btn.Click += (s, e) => { result = ex; win.Close(); };
                sp.Children.Add(btn);
            }
            win.Content = new ScrollViewer { Content = sp, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            win.ShowDialog();
            return result;
        }

        /// <summary>
        /// Refills the form from a session file chosen in the Sessions folder: date, duration,
        /// type, location, the four phases' descriptions and minutes, and their drills. Attendance
        /// and injuries are cleared, as New Session does, so an earlier session's don't carry over.
        /// </summary>
        private void btnLoadSession_Click(object sender, RoutedEventArgs e)
        {
            string sessionsFolder = Path.Combine(dataPath, "Sessions");
            Directory.CreateDirectory(sessionsFolder);
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Load Training Session",
                Filter = "Training session|*.json",
                InitialDirectory = sessionsFolder
            };
            if (dlg.ShowDialog() != true) return;
            try
            {
                var s = JsonSerializer.Deserialize<TrainingSessionSave>(File.ReadAllText(dlg.FileName));
                if (s == null) return;
                txtTrainingDate.Text = s.Date;
                txtTrainingDuration.Text = s.Duration;
                // A type that is not among the choices leaves no type selected.
                cmbTrainingType.SelectedItem = cmbTrainingType.Items.OfType<ComboBoxItem>()
                    .FirstOrDefault(i => i.Content?.ToString() == s.SessionType);
                txtTrainingLocation.Text = s.Location;
                txtWarmUpDesc.Text = s.WarmUpDesc;
                txtWarmUpDuration.Text = s.WarmUpMin;
                txtPrepDesc.Text = s.PrepDesc;
                txtPrepDuration.Text = s.PrepMin;
                txtMainDesc.Text = s.MainDesc;
                txtMainDuration.Text = s.MainMin;
                txtCoolDesc.Text = s.CoolDesc;
                txtCoolDuration.Text = s.CoolMin;
                _warmUpExercises.Clear();
                _prepExercises.Clear();
                _mainExercises.Clear();
                _coolExercises.Clear();
                RestoreExercises(_warmUpExercises, s.WarmUpExercises);
                RestoreExercises(_prepExercises, s.PrepExercises);
                RestoreExercises(_mainExercises, s.MainExercises);
                RestoreExercises(_coolExercises, s.CoolExercises);
                _attendancePlayers.Clear();
                _injuries.Clear();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Load failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the plan on the form to the print dialog: the ticked expected players grouped by
        /// role, and each phase with its drills.
        /// </summary>
        private void btnExportPDF_Click(object sender, RoutedEventArgs e)
        {
            var data = new TrainingPdfData
            {
                Date = txtTrainingDate.Text,
                Duration = txtTrainingDuration.Text,
                SessionType = (cmbTrainingType.SelectedItem as ComboBoxItem)?.Content?.ToString() ?? "",
                Location = txtTrainingLocation.Text,
                PlayersByRole = BuildPlayersByRole(_expectedPlayers.Where(p => p.IsExpected).ToList()),
                WarmUpDesc = txtWarmUpDesc.Text,
                WarmUpMin = txtWarmUpDuration.Text,
                WarmUpExercises = _warmUpExercises.Select(x => x.Source).ToList(),
                PrepDesc = txtPrepDesc.Text,
                PrepMin = txtPrepDuration.Text,
                PrepExercises = _prepExercises.Select(x => x.Source).ToList(),
                MainDesc = txtMainDesc.Text,
                MainMin = txtMainDuration.Text,
                MainExercises = _mainExercises.Select(x => x.Source).ToList(),
                CoolDesc = txtCoolDesc.Text,
                CoolMin = txtCoolDuration.Text,
                CoolExercises = _coolExercises.Select(x => x.Source).ToList()
            };
            try
            {
                TrainingPdfExporter.ExportToFile(data);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Export failed: " + ex.Message);
            }
        }

        private void btnRemoveExercise_Click(object sender, RoutedEventArgs e)
        {
            // The remove button carries its view model in Tag. Removing from all four collections
            // avoids looking up the phase. Remove simply returns false for the three that do not
            // hold it.
            var exercise = (sender as Button)?.Tag as ExerciseViewModel;
            if (exercise != null)
            {
                _warmUpExercises.Remove(exercise);
                _prepExercises.Remove(exercise);
                _mainExercises.Remove(exercise);
                _coolExercises.Remove(exercise);
            }
        }

        private void btnPostTraining_Click(object sender, RoutedEventArgs e)
        {
            // Attendance is rebuilt from scratch on each call, ordered by jersey number. Present
            // starts true when the player is ticked in _expectedPlayers. When Nickname is empty,
            // the last name is used instead.
            _attendancePlayers.Clear();
            foreach (var p in Players.OrderBy(x => x.JerseyNumber))
            {
                bool isExpected = _expectedPlayers.Any(x => x.Id == p.Id && x.IsExpected);
                _attendancePlayers.Add(new PlayerAttendanceViewModel
                {
                    Id = p.Id,
                    JerseyNumber = p.JerseyNumber,
                    Nickname = !string.IsNullOrEmpty(p.Nickname) ? p.Nickname : p.LastName,
                    Present = isExpected
                });
            }

            // Here PlayerCount is the size of the whole attendance list, not the number present.
            // Players is not filled in, so the snapshot carries attendance separately through the
            // window's first argument.
            var session = new TrainingSessionSave
            {
                Date = txtTrainingDate.Text,
                Duration = txtTrainingDuration.Text,
                SessionType = (cmbTrainingType.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Content?.ToString() ?? "",
                Location = txtTrainingLocation.Text,
                PlayerCount = _attendancePlayers.Count,
                WarmUpDesc = txtWarmUpDesc.Text,
                WarmUpMin = txtWarmUpDuration.Text,
                PrepDesc = txtPrepDesc.Text,
                PrepMin = txtPrepDuration.Text,
                MainDesc = txtMainDesc.Text,
                MainMin = txtMainDuration.Text,
                CoolDesc = txtCoolDesc.Text,
                CoolMin = txtCoolDuration.Text,
                WarmUpExercises = _warmUpExercises.ToList(),
                PrepExercises = _prepExercises.ToList(),
                MainExercises = _mainExercises.ToList(),
                CoolExercises = _coolExercises.ToList()
            };

            // The folder is not created here. PostTrainingWindow creates it before writing.
            string sessionsFolder = Path.Combine(dataPath, "Sessions");
            var win = new PostTrainingWindow(_attendancePlayers, session, sessionsFolder, "");
            win.Owner = this;
            win.ShowDialog();
        }

        private void btnSaveSession_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sessionsFolder = Path.Combine(dataPath, "Sessions");
                // CreateDirectory does nothing when the folder already exists, so repeated saves
                // are fine.
                Directory.CreateDirectory(sessionsFolder);

                var session = new TrainingSessionSave
                {
                    Date = txtTrainingDate.Text,
                    Duration = txtTrainingDuration.Text,
                    SessionType = (cmbTrainingType.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Content?.ToString() ?? "",
                    Location = txtTrainingLocation.Text,
                    PlayerCount = _attendancePlayers.Count(p => p.Present),
                    WarmUpDesc = txtWarmUpDesc.Text,
                    WarmUpMin = txtWarmUpDuration.Text,
                    PrepDesc = txtPrepDesc.Text,
                    PrepMin = txtPrepDuration.Text,
                    MainDesc = txtMainDesc.Text,
                    MainMin = txtMainDuration.Text,
                    CoolDesc = txtCoolDesc.Text,
                    CoolMin = txtCoolDuration.Text,
                    WarmUpExercises = _warmUpExercises.ToList(),
                    PrepExercises = _prepExercises.ToList(),
                    MainExercises = _mainExercises.ToList(),
                    CoolExercises = _coolExercises.ToList(),
                    Players = _attendancePlayers.Select(p => p.ToAttend()).ToList()
                };

                string fileName = TrainingSessionSave.NewFileName(txtTrainingDate.Text);
                string json = JsonSerializer.Serialize(session, new JsonSerializerOptions { WriteIndented = true });
                // WriteAllText replaces any file with the same name. Together with the random
                // suffix, each save produces a separate file.
                File.WriteAllText(Path.Combine(sessionsFolder, fileName), json);

                MessageBox.Show($"Session saved. {_attendancePlayers.Count(p => p.Present)}/{_attendancePlayers.Count} players present.", "Session Saved", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Any failure in folder creation, serialization or writing lands here. It is shown
                // to the user and not rethrown, so nothing partial is reported as saved.
                MessageBox.Show("Save failed: " + ex.Message);
            }
        }

        private void btnNewTraining_Click(object sender, RoutedEventArgs e)
        {
            // Resets the form to defaults whose phase minutes add up to the session length: 15 +
            // 20 + 40 + 15 = 90.
            txtTrainingDate.Text = DateTime.Today.ToString("dd/MM/yyyy");
            txtTrainingDuration.Text = "90";
            if (cmbTrainingType.Items.Count > 0) cmbTrainingType.SelectedIndex = 0;
            txtTrainingLocation.Text = "";
            txtWarmUpDesc.Text = "General warm-up, dynamic stretching...";
            txtWarmUpDuration.Text = "15";
            txtPrepDesc.Text = "Technical drills, coordination...";
            txtPrepDuration.Text = "20";
            txtMainDesc.Text = "Main tactical/technical work...";
            txtMainDuration.Text = "40";
            txtCoolDesc.Text = "Static stretching, recovery...";
            txtCoolDuration.Text = "15";
            _warmUpExercises.Clear();
            _prepExercises.Clear();
            _mainExercises.Clear();
            _coolExercises.Clear();
            // Attendance and injuries are cleared along with the drills, so nothing from the
            // previous session leaks into the next save.
            _attendancePlayers.Clear();
            _injuries.Clear();
            // Re-enables the post-training button, and RefreshExpectedPlayers reloads the expected
            // list for the new session.
            btnPostTraining.IsEnabled = true;
            RefreshExpectedPlayers();
        }

        private void btnAddInjury_Click(object sender, RoutedEventArgs e)
        {
            var win = new Window { Title = "Add Injury", Width = 320, Height = 220, Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner, Background = System.Windows.Media.Brushes.White };
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = "Player:", Margin = new Thickness(0, 0, 0, 4) });
            // The player choices come from _attendancePlayers. Until attendance has been filled,
            // the list is empty and no injury can be added.
            var cmbPlayer = new ComboBox { ItemsSource = _attendancePlayers, DisplayMemberPath = "Nickname", Margin = new Thickness(0, 0, 0, 10) };
            panel.Children.Add(cmbPlayer);
            panel.Children.Add(new TextBlock { Text = "Description:", Margin = new Thickness(0, 0, 0, 4) });
            var txtDesc = new TextBox { Margin = new Thickness(0, 0, 0, 12), Padding = new Thickness(5) };
            panel.Children.Add(txtDesc);
            var btnOk = new Button { Content = "Add", Padding = new Thickness(20, 6, 20, 6), HorizontalAlignment = HorizontalAlignment.Right, Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(231, 76, 60)), Foreground = System.Windows.Media.Brushes.White, BorderThickness = new Thickness(0) };
            btnOk.Click += (s2, ev) =>
            {
                // With no player selected, Add does nothing and the dialog stays open. The
                // description is stored as typed, even if empty.
                if (cmbPlayer.SelectedItem is PlayerAttendanceViewModel player)
                {
                    _injuries.Add(new InjuryViewModel { PlayerId = player.Id, PlayerName = player.Nickname, Description = txtDesc.Text });
                    win.Close();
                }
            };
            panel.Children.Add(btnOk);
            win.Content = panel;
            // ShowDialog blocks until the window closes, either through Add or by the user
            // dismissing it without adding.
            win.ShowDialog();
        }
    }
}
