/*
 * Code-behind for the match-preparation pitch and the training tab. Players reach formation slots
 * in three ways: dropped from a list (the "Player" drag format), dragged from one slot to another
 * on the canvas, or picked from a popup for an empty slot. Each way edits the shared
 * _positionAssignments map (slot label to player) and keeps AvailableForMatch and StartingLineup
 * in step, then calls DrawPrepPitch, which rebuilds every canvas element from that map.
 * DrawPrepPitch also refreshes _currentSlots, the slot list that the drop and release handlers
 * search. The training part rebuilds _expectedPlayers, working out a role and side from each
 * player's free-text role label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        private void PrepPitchCanvas_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Only payloads stored under the "Player" format count as droppable; anything else
            // shows the no-drop cursor.
            e.Effects = e.Data.GetDataPresent("Player")
                ? System.Windows.DragDropEffects.Move : System.Windows.DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Handles players dragged in from outside the canvas, and also any "Player" payload that
        /// starts from a slot.
        /// </summary>
        private void PrepPitchCanvas_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("Player")) return;
            var droppedPlayer = e.Data.GetData("Player") as Player;
            if (droppedPlayer == null) return;

            var mousePos = e.GetPosition(PrepPitchCanvas);
            double cw = PrepPitchCanvas.ActualWidth;
            double ch = PrepPitchCanvas.ActualHeight;

            FormationSlot? closestSlot = null;
            double closestDist = double.MaxValue;
            // Slot positions are stored as fractions of the canvas size. The nearest slot within
            // 55 pixels wins. Example: a slot at RelX 0.5, RelY 0.9 on a 400x600 canvas sits at
            // (200,540), and a drop at (230,500) is 50 pixels away, so it is chosen.
            foreach (var slot in _currentSlots)
            {
                double sx = slot.RelX * cw, sy = slot.RelY * ch;
                double dist = Dist(mousePos, sx, sy);
                if (dist < closestDist && dist < 55) { closestDist = dist; closestSlot = slot; }
            }
            // A drop farther than 55 pixels from every slot changes nothing.
            if (closestSlot == null) return;

            // When no slot holds the player, FirstOrDefault returns a default pair whose Key is
            // null, so a null oldSlot means the player came from off the pitch.
            string? oldSlot = _positionAssignments.FirstOrDefault(kv => kv.Value?.Id == droppedPlayer.Id).Key;
            // If the target holds a different player, that player swaps into the dragged player's
            // old slot. If the dragged player came from off the pitch, the displaced player goes
            // back to the available list instead.
            if (_positionAssignments.TryGetValue(closestSlot.Label, out Player? existing)
                && existing != null && existing.Id != droppedPlayer.Id)
            {
                if (oldSlot != null) _positionAssignments[oldSlot] = existing;
                else { AvailableForMatch.Add(existing); StartingLineup.Remove(existing); }
            }
            else if (oldSlot != null && oldSlot != closestSlot.Label)
                _positionAssignments[oldSlot] = null!;

            // Only a player arriving from off the pitch moves between the lists; a slot-to-slot
            // move leaves both lists unchanged.
            if (oldSlot == null) { AvailableForMatch.Remove(droppedPlayer); StartingLineup.Add(droppedPlayer); }
            _positionAssignments[closestSlot.Label] = droppedPlayer;
            UpdateCounts();
            DrawPrepPitch();
        }

        private static double Dist(Point p, double x, double y) =>
            Math.Sqrt(Math.Pow(p.X - x, 2) + Math.Pow(p.Y - y, 2));

        /// <summary>
        /// Moves the captured slot element with the cursor. Subtracting the grab offset keeps the
        /// point that was clicked under the pointer, so the element does not jump.
        /// </summary>
        private void PrepPitchCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed || _prepDragElement == null) return;
            var pos = e.GetPosition(PrepPitchCanvas);
            Canvas.SetLeft(_prepDragElement, pos.X - _prepDragOffset.X);
            Canvas.SetTop(_prepDragElement, pos.Y - _prepDragOffset.Y);
        }

        /// <summary>
        /// Ends a slot-to-slot drag that began in DrawSlot's left-button handler. The
        /// mouse-capturing element passes its events up to this canvas handler.
        /// </summary>
        private void PrepPitchCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_prepDragElement == null || _prepDragPlayer == null) return;
            var mousePos = e.GetPosition(PrepPitchCanvas);
            double cw = PrepPitchCanvas.ActualWidth, ch = PrepPitchCanvas.ActualHeight;
            string? oldSlot = _positionAssignments.FirstOrDefault(kv => kv.Value?.Id == _prepDragPlayer.Id).Key;

            FormationSlot? closestSlot = null;
            double closestDist = double.MaxValue;
            foreach (var slot in _currentSlots)
            {
                double sx = slot.RelX * cw, sy = slot.RelY * ch;
                double dist = Dist(mousePos, sx, sy);
                if (dist < closestDist && dist < 55) { closestDist = dist; closestSlot = slot; }
            }
            // Releasing over the player's own slot, or away from every slot, leaves the map
            // unchanged. The redraw then snaps the element back to its slot.
            if (closestSlot != null && closestSlot.Label != oldSlot)
            {
                if (_positionAssignments.TryGetValue(closestSlot.Label, out Player? existing) && existing != null)
                {
                    if (oldSlot != null) _positionAssignments[oldSlot] = existing;
                }
                else if (oldSlot != null) _positionAssignments[oldSlot] = null!;
                _positionAssignments[closestSlot.Label] = _prepDragPlayer;
            }

            // The drag state must be cleared before the redraw. DrawPrepPitch discards every
            // element, including the one being dragged.
            _prepDragElement.ReleaseMouseCapture();
            _prepDragElement = null; _prepDragPlayer = null;
            DrawPrepPitch();
        }

        /// <summary>
        /// Rebuilds the whole canvas on every call, so elements and their handlers never outlive
        /// one change to the assignments.
        /// </summary>
        private void DrawPrepPitch()
        {
            PrepPitchCanvas.Children.Clear();
            double w = PrepPitchCanvas.ActualWidth, h = PrepPitchCanvas.ActualHeight;
            // Skipped while the canvas has almost no size, for example before layout, which leaves
            // the canvas empty.
            if (w < 10 || h < 10) return;
            DrawPitchLines(w, h);

            // With no formation selected, the slot layout falls back to "4-3-3".
            string formation = cmbMatchFormation.SelectedItem?.ToString() ?? "4-3-3";
            _currentSlots = GetSlotsForFormation(formation);

            foreach (var slot in _currentSlots)
            {
                // A slot label with no entry, or an entry set to null, draws as an empty slot.
                _positionAssignments.TryGetValue(slot.Label, out Player? assigned);
                DrawSlot(slot.Label, slot.RelX * w, slot.RelY * h, assigned);
            }
        }

        /// <summary>
        /// Positions are fractions of the canvas size, with a 5% margin on every side, so the pitch
        /// scales with the window.
        /// </summary>
        private void DrawPitchLines(double w, double h)
        {
            // Draw pitch lines first so they are behind slot drawing
            void AddLine(double x1, double y1, double x2, double y2)
            {
                PrepPitchCanvas.Children.Add(new Line
                {
                    X1=x1, Y1=y1, X2=x2, Y2=y2,
                    Stroke=new SolidColorBrush(Color.FromArgb(70,255,255,255)),
                    StrokeThickness=1.5
                });
            }
            // Shared brush for the circle and goal area; AddLine makes its own brush of the same
            // colour.
            var c = new SolidColorBrush(Color.FromArgb(70, 255, 255, 255));
            // Boundary
            AddLine(0.05*w, 0.05*h, 0.95*w, 0.05*h);
            AddLine(0.05*w, 0.95*h, 0.95*w, 0.95*h);
            AddLine(0.05*w, 0.05*h, 0.05*w, 0.95*h);
            AddLine(0.95*w, 0.05*h, 0.95*w, 0.95*h);
            // Halfway
            AddLine(0.05*w, 0.5*h, 0.95*w, 0.5*h);
            // Center circle
            var circle = new Ellipse { Width=0.18*w, Height=0.18*w,
                Stroke=c, StrokeThickness=1.5, Fill=Brushes.Transparent };
            PrepPitchCanvas.Children.Add(circle);
            // Width and height both use the width fraction, so the circle stays round. Subtracting
            // the radius (0.09*w) on each axis centres it on the halfway line.
            Canvas.SetLeft(circle, w*0.5 - 0.09*w);
            Canvas.SetTop(circle,  h*0.5 - 0.09*w);
            // Goal area
            double gw=0.25*w, gd=0.06*h;
            var goal1 = new Rectangle { Width=gw, Height=gd, Stroke=c,
                StrokeThickness=1.5, Fill=Brushes.Transparent };
            PrepPitchCanvas.Children.Add(goal1);
            // The goal area and the penalty area below it are drawn only at the bottom end of the
            // pitch, against the line at 0.95*h.
            Canvas.SetLeft(goal1, (w-gw)/2); Canvas.SetTop(goal1, 0.95*h - gd);
            // Penalty area
            double paw=0.5*w, pad=0.18*h;
            var pen1 = new Rectangle { Width=paw, Height=pad,
                Stroke=new SolidColorBrush(Color.FromArgb(50,255,255,255)),
                StrokeThickness=1, Fill=Brushes.Transparent };
            PrepPitchCanvas.Children.Add(pen1);
            Canvas.SetLeft(pen1, (w-paw)/2); Canvas.SetTop(pen1, 0.95*h - pad);
        }

        /// <summary>
        /// Draws one slot at canvas point (cx, cy). A filled slot shows the jersey number and name
        /// and supports right-click removal and dragging. An empty slot shows "+" and opens the
        /// picker when clicked.
        /// </summary>
        private void DrawSlot(string label, double cx, double cy, Player? assigned)
        {
            bool filled = assigned != null;
            var sp = new StackPanel { Width=68, HorizontalAlignment=System.Windows.HorizontalAlignment.Center,
                Cursor = filled ? System.Windows.Input.Cursors.SizeAll : System.Windows.Input.Cursors.Hand,
                Tag = label };

            var circleGrid = new Grid { Width=46, Height=46,
                HorizontalAlignment=System.Windows.HorizontalAlignment.Center };
            circleGrid.Children.Add(new Ellipse
            {
                Fill = filled
                    ? new SolidColorBrush(System.Windows.Media.Color.FromRgb(39,174,96))
                    : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(160, 15, 15, 50)),
                Stroke = filled
                    ? new SolidColorBrush(System.Windows.Media.Color.FromRgb(88,214,141))
                    : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 255, 255, 255)),
                StrokeThickness = filled ? 2.5 : 1.5
            });
            circleGrid.Children.Add(new TextBlock
            {
                Text = filled ? assigned!.JerseyNumber.ToString() : "+",
                Foreground = Brushes.White,
                FontWeight = filled ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal,
                FontSize = filled ? 15 : 22,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            });
            sp.Children.Add(circleGrid);

            // A non-empty nickname is preferred over the last name; an empty slot shows its
            // formation label.
            string lbl = filled
                ? (!string.IsNullOrEmpty(assigned!.Nickname) ? assigned.Nickname : assigned.LastName)
                : label;
            sp.Children.Add(new TextBlock
            {
                Text = lbl,
                Foreground = filled ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(88, 214, 141)) : Brushes.White,
                FontSize = 10,
                FontWeight = filled ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                TextTrimming = System.Windows.TextTrimming.CharacterEllipsis
            });

            if (filled)
            {
                // Right-click to remove player from slot
                sp.MouseRightButtonUp += (s, e) =>
                {
                    // The handler uses the player captured when this element was drawn. Each
                    // redraw creates new elements, so the captured player is always current.
                    Player p = assigned!;
                    // The Contains check keeps the available list free of duplicates when the
                    // player was already listed there.
                    if (!AvailableForMatch.Contains(p)) AvailableForMatch.Add(p);
                    var vm = _matchPlayerVMs.FirstOrDefault(v => v.Player.Id == p.Id);
                    if (vm != null) vm.State = "Available";
                    StartingLineup.Remove(p);
                    // The slot key is kept with a null value rather than removed. UpdateCounts and
                    // btnGoToMatch_Click skip null values.
                    _positionAssignments[label] = null!;
                    UpdateCounts();
                    DrawPrepPitch();
                    e.Handled = true;
                };
                // Left-click to drag
                sp.MouseLeftButtonDown += (s, ev) =>
                {
                    // Starts a canvas drag. The grab offset is stored so PrepPitchCanvas_MouseMove
                    // can keep the same point under the cursor.
                    _prepDragElement = sp; _prepDragPlayer = assigned;
                    _prepDragOffset = ev.GetPosition(sp);
                    // Mouse capture sends move and release events through this element while the
                    // pointer is elsewhere. Z-index 99 keeps it above the other slots during the
                    // drag.
                    sp.CaptureMouse(); Panel.SetZIndex(sp, 99);
                    ev.Handled = true;
                };
            }
            else
            {
                // Click empty slot to show available players popup
                sp.MouseLeftButtonUp += (s, e) =>
                {
                    // The picker works only when _matchStep is 3; at any other step, clicks on
                    // empty slots do nothing.
                    if (_matchStep != 3) return;
                    // Offers available players not already placed in any slot, ordered by jersey
                    // number.
                    var avail = AvailableForMatch
                        .Where(p => !_positionAssignments.Values.Contains(p))
                        .OrderBy(p => p.JerseyNumber).ToList();
                    if (!avail.Any()) { MessageBox.Show("No available players left!", "Full", MessageBoxButton.OK, MessageBoxImage.Information); return; }
                    var picked = ShowPlayerPickerPopup(label, avail);
                    // A null result means the popup was closed without choosing anyone.
                    if (picked == null) return;
                    _positionAssignments[label] = picked;
                    AvailableForMatch.Remove(picked);
                    if (!StartingLineup.Contains(picked)) StartingLineup.Add(picked);
                    UpdateCounts(); DrawPrepPitch();
                    e.Handled = true;
                };
            }

            // 34 is half the 68-pixel panel width, which centres it horizontally. Moving it up 28
            // pixels puts the circle close to the slot point.
            Canvas.SetLeft(sp, cx - 34);
            Canvas.SetTop(sp, cy - 28);
            PrepPitchCanvas.Children.Add(sp);
        }

        /// <summary>
        /// Opens a modal list with one button per candidate. Clicking a button records that player
        /// and closes the window. Closing it any other way returns null.
        /// </summary>
        private Player? ShowPlayerPickerPopup(string slotLabel, List<Player> available)
        {
            Player? result = null;
            var win = new Window
            {
                Title = $"Assign player to {slotLabel}",
                Width = 260, SizeToContent = SizeToContent.Height, MaxHeight = 500,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this, ResizeMode = ResizeMode.NoResize,
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(26,37,47))
            };
            var sp = new StackPanel { Margin = new Thickness(12) };
            sp.Children.Add(new TextBlock { Text = $"Select player for  {slotLabel}",
                Foreground = Brushes.White, FontWeight = System.Windows.FontWeights.Bold,
                FontSize = 13, Margin = new Thickness(0,0,0,10) });

            foreach (var p in available)
            {
                var btn = new Button
                {
                    Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(15,52,96)),
                    Foreground = Brushes.White,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(0,0,0,4),
                    Padding = new Thickness(10,7,10,7),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    Cursor = System.Windows.Input.Cursors.Hand
                };
                var inner = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                inner.Children.Add(new TextBlock { Text = $"#{p.JerseyNumber}", Width=30,
                    FontWeight=System.Windows.FontWeights.Bold,
                    Foreground=new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(52,152,219)) });
                inner.Children.Add(new TextBlock { Text = string.IsNullOrEmpty(p.Nickname) ? p.LastName : p.Nickname,
                    Width=100, FontSize=12 });
                inner.Children.Add(new TextBlock { Text = p.RoleLabel ?? "",
                    Foreground=new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(136,136,136)),
                    FontSize=10 });
                btn.Content = inner;
                // The closure captures this loop's p, so each button returns its own player.
                btn.Click += (s, e) => { result = p; win.Close(); };
                sp.Children.Add(btn);
            }

            win.Content = new ScrollViewer { Content = sp, VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto };
            // ShowDialog blocks until the window closes, so result is final by the time it is
            // returned.
            win.ShowDialog();
            return result;
        }

        /// <summary>
        /// The radio button's state becomes the substitution mode later passed to MatchDayWindow,
        /// and the settings are saved straight away.
        /// </summary>
        private void SubType_Changed(object sender, RoutedEventArgs e) { _isMultiSubs = rdoMultiSubs.IsChecked == true; SaveMatchSettings(); }
        /// <summary>
        /// Custom event names and the coach email are saved when their text boxes lose focus, not
        /// on every keystroke.
        /// </summary>
        private void TxtCustomEvent_LostFocus(object sender, RoutedEventArgs e) => SaveMatchSettings();
        private void TxtCoachEmail_LostFocus(object sender, RoutedEventArgs e) => SaveMatchSettings();

        private void lstAvailableForMatch_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) { }
        private void lstBench_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) { }

        /// <summary>
        /// Counts only slots holding a player, because cleared slots stay in the map with null
        /// values. The total is the selected formation's slot count, taken here because the
        /// callers run this before DrawPrepPitch refreshes _currentSlots. Example: 4-3-3 with
        /// eight players placed shows "LINEUP: 8/11". The bench count is the players marked Bench,
        /// as in UpdateBenchSummary.
        /// </summary>
        private void UpdateCounts()
        {
            int filled = _positionAssignments.Values.Count(v => v != null);
            int total = GetSlotsForFormation(cmbMatchFormation.SelectedItem?.ToString() ?? "4-3-3").Count;
            lblLineupCount.Text = $"LINEUP: {filled}/{total}";
            lblBenchCount.Text = $"BENCH ({_matchPlayerVMs.Count(vm => vm.State == "Bench")})";
        }

        private void btnGoToMatch_Click(object sender, RoutedEventArgs e)
        {
            // Requires at least one placed player; empty slots are left out of the starting list.
            var filled = _positionAssignments.Where(kv => kv.Value != null).Select(kv => kv.Value!).ToList();
            if (!filled.Any()) { MessageBox.Show("Drag players from the list onto the pitch first!"); return; }
            string formation = cmbMatchFormation.SelectedItem?.ToString()!;
            var slotPositions = _currentSlots.ToDictionary(s => s.Label, s => (s.RelX, s.RelY));
            // Index 1 means Cup and index 2 means Friendly. Any other index, including -1 for no
            // selection, means League.
            var matchType = cmbMatchType.SelectedIndex switch { 1 => MatchType.Cup, 2 => MatchType.Friendly, _ => MatchType.League };
            string myTeamName = _currentSeason?.TeamName ?? "MY TEAM";
            // The window receives the _positionAssignments dictionary instance itself, along with
            // slot positions keyed by the same labels. A custom event box that is null falls back
            // to "Event 1" through "Event 4".
            var win = new MatchDayWindow(txtMatchOpponent.Text, filled, BenchPlayers.ToList(),
                _positionAssignments, slotPositions, _isMultiSubs, matchType, myTeamName,
                txtCustomEvent1?.Text ?? "Event 1", txtCustomEvent2?.Text ?? "Event 2",
                txtCustomEvent3?.Text ?? "Event 3", txtCustomEvent4?.Text ?? "Event 4") { Owner = this };
            // Show is non-modal, so the main window stays usable while the match view is open.
            // When it closes, the views that read the saved matches are refreshed.
            win.Closed += (_, _) => { RefreshStats(); RefreshSeasonProgress(); RefreshPlayerTargets(); };
            win.Show();
        }

        private void MainTabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Runs when the tab headed "TRAINING" becomes selected; the header text must match
            // exactly. Selection changes that bubble up from lists and combo boxes inside the tabs
            // are left alone, so they don't reset the form.
            if (e.OriginalSource == MainTabControl && MainTabControl.SelectedItem is TabItem ti &&
                ti.Header?.ToString() == "TRAINING")
            {
                // Each time, the date box is reset to today in day/month/year form, replacing any
                // other date typed there.
                string today = DateTime.Today.ToString("dd/MM/yyyy");
                if (string.IsNullOrEmpty(txtTrainingDate.Text) ||
                    txtTrainingDate.Text != today)
                    txtTrainingDate.Text = today;
                RefreshExpectedPlayers();
            }
        }

        /// <summary>
        /// Fills the expected players before the list is bound, so the first display is already
        /// populated.
        /// </summary>
        private void InitTrainingTab()
        {
            // Set today's date
            txtTrainingDate.Text = DateTime.Today.ToString("dd/MM/yyyy");

            // Populate expected players
            RefreshExpectedPlayers();
            lstExpectedPlayers.ItemsSource = _expectedPlayers;

            // Wire exercise lists
            lstWarmUpExercises.ItemsSource = _warmUpExercises;
            lstPrepExercises.ItemsSource = _prepExercises;
            lstMainExercises.ItemsSource = _mainExercises;
            lstCoolExercises.ItemsSource = _coolExercises;
        }

        /// <summary>
        /// Clears and refills the same collection instead of replacing it, so the list bound in
        /// InitTrainingTab keeps showing it. Every player starts marked as expected.
        /// </summary>
        private void RefreshExpectedPlayers()
        {
            _expectedPlayers.Clear();
            foreach (var p in Players.OrderBy(pl => pl.JerseyNumber))
            {
                // MainRole is the default; a role-label keyword below overrides it.
                var role = p.MainRole;
                // Keywords are substring matches on the upper-cased label, and the first branch
                // that matches wins. Example: "LWB" contains "WB", so it becomes Defender before
                // the winger check can see "LW". "CAM" matches "AM" and becomes Midfielder. Forward
                // comes before Winger, because "FORWARD" contains "RW".
                string rl = (p.RoleLabel ?? "").ToUpperInvariant();
                
                // Robust role mapping
                if (rl.Contains("GK") || rl.Contains("GOALKEEPER")) role = PlayerRole.Goalkeeper;
                else if (rl.Contains("DEF") || rl.Contains("CB") || rl.Contains("LB") || rl.Contains("RB") || rl.Contains("WB") || rl.Contains("BACK")) role = PlayerRole.Defender;
                else if (rl.Contains("MID") || rl.Contains("CM") || rl.Contains("DM") || rl.Contains("AM")) role = PlayerRole.Midfielder;
                else if (rl.Contains("FWD") || rl.Contains("ST") || rl.Contains("CF") || rl.Contains("FOR")) role = PlayerRole.Forward;
                else if (rl.Contains("WIN") || rl.Contains("LW") || rl.Contains("RW")) role = PlayerRole.Winger;

                // Robust side mapping
                string side = !string.IsNullOrEmpty(p.MainSideLabel) ? p.MainSideLabel : p.MainSide.ToString();
                // The side check reads the same label separately. "LWB" contains "LW", so it
                // becomes Left. A label with none of these keywords, such as "CAM", keeps
                // MainSideLabel, or MainSide's enum name when that label is empty.
                if (rl.Contains("LB") || rl.Contains("LW") || rl.Contains("LM")) side = "Left";
                else if (rl.Contains("RB") || rl.Contains("RW") || rl.Contains("RM")) side = "Right";
                else if (rl.Contains("CB") || rl.Contains("CM") || rl.Contains("ST") || rl.Contains("GK") || rl.Contains("CF")) side = "Center";

                // The display name uses the nickname when present, otherwise the last name, as on
                // the pitch.
                _expectedPlayers.Add(new PlayerExpectedViewModel
                {
                    Id = p.Id,
                    JerseyNumber = p.JerseyNumber,
                    Nickname = !string.IsNullOrEmpty(p.Nickname)
                                  ? p.Nickname : p.LastName,
                    IsExpected = true,
                    Role = role,
                    Side = side
                });
            }
        }
    }
}
