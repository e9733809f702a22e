/*
 * Runs one live match: it keeps the clock, draws the lineup on a scaled pitch and logs every event
 * into a newest-first timeline, then writes the finished match to a JSON file. The clock and match
 * phase are held in matchPeriod and secondsInPeriod; every event handler checks the phase first,
 * asks its questions through small modal dialogs, and then calls AddEvent, which stamps the event
 * with GetStatMinute. The lineup lives in three structures that must agree: the on-pitch list, the
 * slot-to-player assignments and the reverse player-to-slot map. Red cards and substitutions
 * change these structures and then call DrawTacticalLineup, which clears the canvas and rebuilds
 * it from them.
 */
using FootballBoardV1.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace FootballBoardV1
{
    public partial class MatchDayWindow : Window
    {
        /// <summary>
        /// Kept only so it can be copied into the saved match record.
        /// </summary>
        private MatchType _matchType = MatchType.League;
        /// <summary>
        /// The same list object the caller passed in, not a copy, so red cards and substitutions
        /// also change the caller's list.
        /// </summary>
        private List<Player> pitchPlayers;
        private List<Player> benchPlayers;
        /// <summary>
        /// Ticks once a second while a half is running; each tick adds one to secondsInPeriod and
        /// redraws the clock.
        /// </summary>
        private DispatcherTimer gameTimer;
        /// <summary>
        /// Seconds elapsed in the current half only; it is reset to zero when each half starts.
        /// </summary>
        private int secondsInPeriod;
        /// <summary>
        /// Match phase: 0 pre-match, 1 first half, 2 half time, 3 second half, 4 ended. Events can
        /// be logged only in 1 and 3, and substitutions only in 1 to 3.
        /// </summary>
        private int matchPeriod;
        private int ourGoals;
        private int opponentGoals;
        /// <summary>
        /// Drag state for player icons. It is set by an icon's mouse-down handler and cleared on
        /// mouse-up over the canvas; _clickPosition is the grab offset inside the icon.
        /// </summary>
        private bool _isDragging;
        private Point _clickPosition;
        private FrameworkElement? _dragElement;
        private bool _isMultiSubs;
        private string ourTeamName = "MY TEAM";
        /// <summary>
        /// The heading text that ShowFlashMessage puts back after a temporary message.
        /// </summary>
        private string originalOpponentText = "";
        /// <summary>
        /// Slot label mapped to a position from 0 to 1 as a fraction of the canvas width and
        /// height; DrawTacticalLineup scales it to pixels on every redraw.
        /// </summary>
        private Dictionary<string, (double X, double Y)> _slotPositions = new Dictionary<string, (double, double)>();
        /// <summary>
        /// Slot label mapped to the player in it. A null value keeps the slot but leaves it empty,
        /// as after a red card.
        /// </summary>
        private Dictionary<string, Player?> _positionAssignments = new Dictionary<string, Player?>();
        /// <summary>
        /// Reverse of _positionAssignments (player id to slot label). It must be rebuilt or updated
        /// whenever assignments change; players missing from it are drawn at the pitch centre.
        /// </summary>
        private Dictionary<Guid, string> _playerSlotMap = new Dictionary<Guid, string>();
        /// <summary>
        /// Ids of players brought on during this match, and in standard mode of those taken off; the
        /// set is passed to SubstitutionWindow on every substitution.
        /// </summary>
        private HashSet<Guid> _substitutedIn = new HashSet<Guid>();
        /// <summary>
        /// The formation in play: the main window's selection at kick-off, then the one each
        /// accepted SubstitutionWindow returns.
        /// </summary>
        private string _currentFormation = (Application.Current.MainWindow as MainWindow)?.cmbMatchFormation.SelectedItem?.ToString() ?? "4-3-3";
        private string _opponent = "";
        /// <summary>
        /// Lineup and bench ids captured once at construction, so the saved match records the
        /// initial squad, not the squad after substitutions.
        /// </summary>
        private List<Guid> _startingIds = new List<Guid>();
        private List<Guid> _benchIds = new List<Guid>();
        /// <summary>
        /// Bound to lstTimeline. Events are inserted at index 0, so the newest event is always
        /// shown first.
        /// </summary>
        public ObservableCollection<MatchEvent> Timeline { get; set; } = new ObservableCollection<MatchEvent>();

        // Yellow card tracker — playerId -> yellow count this match (2 = sent off)
        private Dictionary<Guid, int> _yellowCards = new Dictionary<Guid, int>();

        /// <summary>
        /// The lineup, bench and positionAssignments collections are kept by reference and changed
        /// in place. The custom event names go to the four spare buttons, and each name is stored
        /// in its button's Tag so the click handler can read it back.
        /// </summary>
        public MatchDayWindow(string opponent, List<Player> lineup, List<Player> bench, Dictionary<string, Player?> positionAssignments, Dictionary<string, (double X, double Y)> slotPositions, bool isMultiSubs,
                              MatchType matchType = MatchType.League, string teamName = "MY TEAM",
                              string customEvent1 = "Event 1", string customEvent2 = "Event 2", string customEvent3 = "Event 3", string customEvent4 = "Event 4")
        {
            InitializeComponent();
            _matchType = matchType;
            // A blank or whitespace team name falls back to "MY TEAM", so the team dialogs and
            // logged details never show an empty side.
            ourTeamName = string.IsNullOrWhiteSpace(teamName) ? "MY TEAM" : teamName;
            txtOpponentName.Text = ourTeamName + " Vs " + opponent;
            // Saved before any flash message changes the heading, so ShowFlashMessage can put the
            // heading back.
            originalOpponentText = txtOpponentName.Text;
            _opponent = opponent;

            // Set up side-by-side scoreboard labels
            if (txtScoreOurTeam != null) txtScoreOurTeam.Text = ourTeamName.ToUpper();
            if (txtScoreOpponent != null) txtScoreOpponent.Text = opponent.ToUpper();

            // Custom event buttons
            if (btnCustomEvent1 != null) btnCustomEvent1.Tag = customEvent1;
            if (txtCustomEvent1Lbl != null) txtCustomEvent1Lbl.Text = customEvent1;
            if (btnCustomEvent2 != null) btnCustomEvent2.Tag = customEvent2;
            if (txtCustomEvent2Lbl != null) txtCustomEvent2Lbl.Text = customEvent2;
            if (btnCustomEvent3 != null) btnCustomEvent3.Tag = customEvent3;
            if (txtCustomEvent3Lbl != null) txtCustomEvent3Lbl.Text = customEvent3;
            if (btnCustomEvent4 != null) btnCustomEvent4.Tag = customEvent4;
            if (txtCustomEvent4Lbl != null) txtCustomEvent4Lbl.Text = customEvent4;

            // Taken as copies before the lists below are aliased, so later substitutions do not
            // change these ids.
            _startingIds = lineup.Select(p => p.Id).ToList();
            _benchIds = bench.Select(p => p.Id).ToList();

            pitchPlayers = lineup;
            benchPlayers = bench;
            _positionAssignments = positionAssignments;
            _slotPositions = slotPositions;
            _isMultiSubs = isMultiSubs;

            // Build reverse map: playerId -> slotLabel, from whatever assignments were passed
            foreach (var kv in positionAssignments)
                if (kv.Value != null) _playerSlotMap[kv.Value.Id] = kv.Key;

            lstTimeline.ItemsSource = Timeline;
            // Created here but started only by btnTimeController_Click.
            gameTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            gameTimer.Tick += GameTimer_Tick;

            // Drawing waits for Loaded because before layout the canvas ActualWidth is 0 and
            // DrawTacticalLineup would return without drawing anything.
            this.Loaded += (s, e) => DrawTacticalLineup();
        }

        // ── Individual event button (Key Pass / Chance / Card) ────────────────
        private void btnIndividualAction_Click(object sender, RoutedEventArgs e)
        {
            // Only periods 1 and 3 accept events; clicks before kick-off, at half time or after
            // the final whistle do nothing.
            if (matchPeriod != 1 && matchPeriod != 3) return;
            string content = ((Button)sender).Content?.ToString() ?? "";
            // Maps the button caption to an action key that ShowActionPopup branches on; any other
            // caption is passed on trimmed.
            string action = content.Contains("KEY PASS") ? "KEY PASS" :
                            content.Contains("CHANCE") ? "CHANCE" :
                            content.Contains("CARD") ? "CARD" : content.Trim();
            ShowActionPopup(action);
        }

        private void ShowActionPopup(string action)
        {
            // AskTeam returns true for the opponent, false for our team and null if the dialog is
            // closed. Opponent events get no player, card tracking or zone.
            bool? isOpponent = AskTeam(action);
            if (isOpponent == null) return;
            if (isOpponent == true) { AddEvent(action, "Opponent"); return; }

            Player? player = PickPlayer("Select player — " + action);
            if (player == null) return;
            // A null or empty nickname falls back to the last name; the same rule is used for
            // every event that records a player.
            string name = !string.IsNullOrEmpty(player.Nickname) ? player.Nickname : player.LastName;

            if (action == "CARD")
            {
                string? cardChoice = AskCardType(player);
                if (cardChoice == null) return;
                if (cardChoice == "YELLOW")
                {
                    // TryGetValue leaves pts at 0 for a player with no card yet, so the first
                    // yellow stores 1 and the second stores 2.
                    _yellowCards.TryGetValue(player.Id, out int pts);
                    pts++;
                    _yellowCards[player.Id] = pts;
                    // At two yellows one "2nd Yellow → RED" event is logged instead of a second
                    // plain yellow, and the player is taken off the pitch exactly as for a
                    // straight red.
                    if (pts >= 2)
                    {
                        AddEvent("Card", "2nd Yellow → RED: " + name, player.Id);
                        MessageBox.Show(name + " received a 2nd Yellow Card — sent off!", "Red Card", MessageBoxButton.OK, MessageBoxImage.Warning);
                        // The player leaves the pitch list but is not added to the bench, so they
                        // cannot be picked again for events or substitutions.
                        RemovePlayerFromPitch(player);
                    }
                    else AddEvent("Card", "Yellow: " + name, player.Id);
                }
                else
                {
                    AddEvent("Card", "Red Card: " + name, player.Id);
                    MessageBox.Show(name + " received a Red Card — sent off!", "Red Card", MessageBoxButton.OK, MessageBoxImage.Warning);
                    RemovePlayerFromPitch(player);
                }
                return;
            }

            if (action == "KEY PASS" || action == "CHANCE")
            {
                string eventType = action == "KEY PASS" ? "Key Pass" : "Chance";
                // The zone is optional: if the picker is dismissed, AskZone returns (-1, -1) and
                // the event is still logged, with no zone.
                var (zx, zy) = AskZone(eventType, fullPitch: false);
                AddEvent(eventType, name, player.Id, zx, zy);
                return;
            }

            // Fallback for captions that are not mapped; it is logged with the player's name but
            // no player id.
            AddEvent(action, name);
        }

        /// <summary>
        /// Modal two-button dialog: true means the opponent, false means our team, and null means
        /// the window was closed without a choice.
        /// </summary>
        private bool? AskTeam(string action)
        {
            bool? result = null;
            var win = new Window
            {
                Title = action,
                Width = 340,
                Height = 160,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this,
                Background = new SolidColorBrush(Color.FromRgb(30, 39, 46)),
                ResizeMode = ResizeMode.NoResize
            };

            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock
            {
                Text = action,
                Foreground = Brushes.White,
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 16)
            });

            var bRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            var btnUs = MakeDialogButton(ourTeamName, "#059669");
            // Each button sets the captured result and closes the window; ShowDialog then returns
            // and the value is passed back.
            btnUs.Click += (s, e) => { result = false; win.Close(); };
            var btnThem = MakeDialogButton(_opponent.ToUpper(), "#DC2626");
            btnThem.Click += (s, e) => { result = true; win.Close(); };

            bRow.Children.Add(btnUs);
            bRow.Children.Add(new Border { Width = 12 });
            bRow.Children.Add(btnThem);
            panel.Children.Add(bRow);
            win.Content = panel;
            win.ShowDialog();
            return result;
        }

        /// <summary>
        /// Lists only the players currently on the pitch, sorted by jersey number, and a player is
        /// chosen by double-click. Closing the window without double-clicking returns null.
        /// </summary>
        private Player? PickPlayer(string title)
        {
            Player? result = null;
            var win = new Window
            {
                Title = title,
                Width = 300,
                Height = 420,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this,
                Background = new SolidColorBrush(Color.FromRgb(30, 39, 46)),
                ResizeMode = ResizeMode.NoResize
            };

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var titleTb = new TextBlock
            {
                Text = title,
                Foreground = Brushes.White,
                FontWeight = FontWeights.Bold,
                Padding = new Thickness(14, 10, 14, 10),
                Background = new SolidColorBrush(Color.FromRgb(41, 128, 185))
            };
            Grid.SetRow(titleTb, 0);

            var lst = new ListBox
            {
                Background = new SolidColorBrush(Color.FromRgb(44, 62, 80)),
                BorderThickness = new Thickness(0),
                Foreground = Brushes.White,
                ItemsSource = pitchPlayers.OrderBy(p => p.JerseyNumber).ToList()
            };
            lst.ItemTemplate = BuildPlayerItemTemplate();
            // A double-click on empty list space leaves SelectedItem unchanged, so the dialog
            // closes only when a player row is actually selected.
            lst.MouseDoubleClick += (s, e) =>
            {
                if (lst.SelectedItem is Player p) { result = p; win.Close(); }
            };
            Grid.SetRow(lst, 1);

            grid.Children.Add(titleTb);
            grid.Children.Add(lst);
            win.Content = grid;
            win.ShowDialog();
            return result;
        }

        /// <summary>
        /// Returns "YELLOW", "RED" or null if closed. The yellow-card count is only read here, to
        /// warn in amber that a second yellow will send the player off.
        /// </summary>
        private string? AskCardType(Player player)
        {
            string name = !string.IsNullOrEmpty(player.Nickname) ? player.Nickname : player.LastName;
            _yellowCards.TryGetValue(player.Id, out int priorYellows);
            bool hasYellow = priorYellows >= 1;

            var win = new Window
            {
                Title = "Card Type",
                Width = 320,
                Height = 180,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this,
                Background = new SolidColorBrush(Color.FromRgb(30, 39, 46)),
                ResizeMode = ResizeMode.NoResize
            };

            string? result = null;
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock
            {
                Text = hasYellow ? name + "  ⚠  (already has a yellow!)" : "Card for  " + name,
                Foreground = hasYellow ? new SolidColorBrush(Color.FromRgb(251, 191, 36)) : Brushes.White,
                FontSize = 14,
                FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 0, 0, 16),
                TextWrapping = TextWrapping.Wrap
            });

            var bRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            var btnYellow = MakeDialogButton("🟨  YELLOW", "#EAB308");
            btnYellow.Click += (s, e) => { result = "YELLOW"; win.Close(); };
            var btnRed = MakeDialogButton("🟥  RED", "#DC2626");
            btnRed.Click += (s, e) => { result = "RED"; win.Close(); };

            bRow.Children.Add(btnYellow);
            bRow.Children.Add(new Border { Width = 12 });
            bRow.Children.Add(btnRed);
            panel.Children.Add(bRow);
            win.Content = panel;
            win.ShowDialog();
            return result;
        }

        /// <summary>
        /// The colour string must be a format ColorConverter understands, such as "#RRGGBB"; an
        /// unreadable string throws.
        /// </summary>
        private Button MakeDialogButton(string text, string hexColor)
        {
            var col = (Color)System.Windows.Media.ColorConverter.ConvertFromString(hexColor);
            var btn = new Button
            {
                Content = text,
                Width = 120,
                Height = 40,
                Background = new SolidColorBrush(col),
                Foreground = Brushes.White,
                FontWeight = FontWeights.Bold,
                BorderThickness = new Thickness(0),
                Cursor = System.Windows.Input.Cursors.Hand
            };
            btn.Template = RoundedButtonTemplate();
            return btn;
        }

        /// <summary>
        /// Replaces the default button look with a rounded border. The border background is bound
        /// to the button's own Background, so each button keeps its colour, but there are no hover
        /// or pressed visuals.
        /// </summary>
        private ControlTemplate RoundedButtonTemplate()
        {
            var t = new ControlTemplate(typeof(Button));
            var bf = new FrameworkElementFactory(typeof(Border));
            bf.SetBinding(Border.BackgroundProperty, new Binding("Background")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
            });
            bf.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
            var cp = new FrameworkElementFactory(typeof(ContentPresenter));
            cp.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            cp.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            bf.AppendChild(cp);
            t.VisualTree = bf;
            return t;
        }

        /// <summary>
        /// Shows jersey number, display name and full position. The name column binds DisplayName,
        /// which falls back to the full name for a player without a nickname.
        /// </summary>
        private DataTemplate BuildPlayerItemTemplate()
        {
            var dt = new DataTemplate();
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetValue(MarginProperty, new Thickness(10, 6, 10, 6));

            var jerseyTb = new FrameworkElementFactory(typeof(TextBlock));
            jerseyTb.SetBinding(TextBlock.TextProperty, new Binding("JerseyNumber"));
            jerseyTb.SetValue(WidthProperty, 28.0);
            jerseyTb.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            jerseyTb.SetValue(TextBlock.ForegroundProperty, new SolidColorBrush(Color.FromRgb(96, 165, 250)));
            panel.AppendChild(jerseyTb);

            var nameTb = new FrameworkElementFactory(typeof(TextBlock));
            nameTb.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
            nameTb.SetValue(WidthProperty, 90.0);
            nameTb.SetValue(TextBlock.ForegroundProperty, Brushes.White);
            panel.AppendChild(nameTb);

            var posTb = new FrameworkElementFactory(typeof(TextBlock));
            posTb.SetBinding(TextBlock.TextProperty, new Binding("FullPosition"));
            posTb.SetValue(TextBlock.FontSizeProperty, 10.0);
            posTb.SetValue(TextBlock.ForegroundProperty, new SolidColorBrush(Color.FromRgb(107, 114, 128)));
            panel.AppendChild(posTb);

            dt.VisualTree = panel;
            return dt;
        }

        /// <summary>
        /// Clears the player's slot to null instead of removing the key, so the formation slot
        /// still exists and a later assignment can fill it.
        /// </summary>
        private void RemovePlayerFromPitch(Player player)
        {
            if (_playerSlotMap.TryGetValue(player.Id, out string? slotLabel))
            {
                _playerSlotMap.Remove(player.Id);
                _positionAssignments[slotLabel] = null;
            }
            pitchPlayers.Remove(player);
            DrawTacticalLineup();
        }

        // ── Tactical lineup ───────────────────────────────────────────────────

        private void DrawTacticalLineup()
        {
            // Every redraw starts from an empty canvas, so dragged icon positions are thrown away
            // and everything is rebuilt from the slot data.
            PitchCanvas.Children.Clear();
            double w = PitchCanvas.ActualWidth;
            double h = PitchCanvas.ActualHeight;
            // Before layout ActualWidth is 0; the width check skips drawing until Loaded calls
            // again.
            if (w < 10) return;

            DrawMatchPitchLines(w, h);

            // With slot positions, each assigned player still on the pitch is placed at their
            // relative slot. Example: slot (0.5, 0.88) on an 800×600 canvas gives the pixel centre
            // (400, 528).
            if (_slotPositions.Count > 0)
            {
                foreach (var kv in _positionAssignments)
                {
                    // Assignments can still name players who have left the pitch; checking
                    // pitchPlayers keeps them off the drawing.
                    if (kv.Value == null || !pitchPlayers.Contains(kv.Value)) continue;
                    if (_slotPositions.TryGetValue(kv.Key, out var pos))
                        CreatePlayerIcon(kv.Value, pos.X * w, pos.Y * h, kv.Key);
                }
                // Players on the pitch without a slot in the reverse map are stacked at the centre
                // so they stay visible.
                foreach (var p in pitchPlayers)
                    if (!_playerSlotMap.ContainsKey(p.Id))
                        CreatePlayerIcon(p, 0.5 * w, 0.5 * h);
                return;
            }

            // Without slot data, positions come from each player's main role and side. A left
            // defender goes to (0.20, 0.70), and a winger whose side is not Left goes to the right
            // at 0.85.
            foreach (var p in pitchPlayers)
            {
                double x = 0.5, y = 0.5;
                switch (p.MainRole)
                {
                    case PlayerRole.Goalkeeper: y = 0.88; break;
                    case PlayerRole.Defender: y = 0.70; x = p.MainSide == FieldSide.Left ? 0.20 : p.MainSide == FieldSide.Right ? 0.80 : 0.50; break;
                    case PlayerRole.Midfielder: y = 0.45; x = p.MainSide == FieldSide.Left ? 0.20 : p.MainSide == FieldSide.Right ? 0.80 : 0.50; break;
                    case PlayerRole.Winger: y = 0.30; x = p.MainSide == FieldSide.Left ? 0.15 : 0.85; break;
                    case PlayerRole.Forward: y = 0.15; x = 0.50; break;
                }
                CreatePlayerIcon(p, x * w, y * h);
            }
        }

        /// <summary>
        /// Draws pitch markings as fractions of the canvas so they scale with its size. Example: on
        /// 800×600 the lines run from x 32 to 768 and y 24 to 576, and the penalty box is 400 wide
        /// and 102 high, starting at x 200.
        /// </summary>
        private void DrawMatchPitchLines(double w, double h)
        {
            double margin = 0.04;

            // Each line gets its own white brush with the given alpha; 55 of 255 gives faint
            // markings.
            void Ln(double x1, double y1, double x2, double y2, byte alpha = 55)
            {
                PitchCanvas.Children.Add(new Line
                {
                    X1 = x1,
                    Y1 = y1,
                    X2 = x2,
                    Y2 = y2,
                    Stroke = new SolidColorBrush(Color.FromArgb(alpha, 255, 255, 255)),
                    StrokeThickness = 1.5
                });
            }

            double left = margin * w, right = (1 - margin) * w;
            double top = margin * h, bot = (1 - margin) * h;
            Ln(left, top, right, top);
            Ln(left, bot, right, bot);
            Ln(left, top, left, bot);
            Ln(right, top, right, bot);
            // The halfway line is drawn horizontally because the pitch is vertical, with goals at
            // the top and bottom.
            Ln(left, h * 0.50, right, h * 0.50, 40);

            // The centre-circle radius is 10% of the width in both directions, so the circle stays
            // round whatever the canvas shape.
            double cr = 0.10 * w;
            var circ = new Ellipse
            {
                Width = cr * 2,
                Height = cr * 2,
                Stroke = new SolidColorBrush(Color.FromArgb(40, 255, 255, 255)),
                StrokeThickness = 1.5,
                Fill = Brushes.Transparent
            };
            Canvas.SetLeft(circ, w * 0.5 - cr);
            Canvas.SetTop(circ, h * 0.5 - cr);
            PitchCanvas.Children.Add(circ);

            var dot = new Ellipse { Width = 6, Height = 6, Fill = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255)) };
            Canvas.SetLeft(dot, w * 0.5 - 3);
            Canvas.SetTop(dot, h * 0.5 - 3);
            PitchCanvas.Children.Add(dot);

            // Boxes
            double bw = 0.50 * w, bh = 0.17 * h;
            // The first two boxes sit on the bottom goal line (penalty box, then six-yard box);
            // the next two mirror them at the top.
            Box((w - bw) / 2, bot - bh, bw, bh, 35);
            double sw = 0.22 * w, sh = 0.07 * h;
            Box((w - sw) / 2, bot - sh, sw, sh, 30);
            Box((w - bw) / 2, top, bw, bh, 35);
            Box((w - sw) / 2, top, sw, sh, 30);

            // Goals
            double gw = 0.18 * w, gh = 0.025 * h;
            // Goals are drawn outside the goal lines: the bottom one starts at bot and the top one
            // ends at top.
            Box((w - gw) / 2, bot, gw, gh, 50);
            Box((w - gw) / 2, top - gh, gw, gh, 50);

            // Penalty spots
            Dot(w * 0.5, bot - 0.13 * h);
            // Penalty spots are 13% of the height inside each goal line.
            Dot(w * 0.5, top + 0.13 * h);

            // Corners
            Corner(left, top); Corner(right, top);
            Corner(left, bot); Corner(right, bot);
        }

        private void Box(double x, double y, double rw, double rh, byte alpha = 45)
        {
            var r = new Rectangle
            {
                Width = rw,
                Height = rh,
                Stroke = new SolidColorBrush(Color.FromArgb(alpha, 255, 255, 255)),
                StrokeThickness = 1.5,
                Fill = Brushes.Transparent
            };
            Canvas.SetLeft(r, x);
            Canvas.SetTop(r, y);
            PitchCanvas.Children.Add(r);
        }

        private void Dot(double cx, double cy)
        {
            var d = new Ellipse { Width = 7, Height = 7, Fill = new SolidColorBrush(Color.FromArgb(45, 255, 255, 255)) };
            Canvas.SetLeft(d, cx - 3.5);
            Canvas.SetTop(d, cy - 3.5);
            PitchCanvas.Children.Add(d);
        }

        private void Corner(double cx, double cy)
        {
            // A full circle centred on the corner point, with radius 2.5% of the canvas width.
            var arc = new System.Windows.Shapes.Path
            {
                Stroke = new SolidColorBrush(Color.FromArgb(35, 255, 255, 255)),
                StrokeThickness = 1.5,
                Fill = Brushes.Transparent,
                Data = new EllipseGeometry(new Point(cx, cy), 0.025 * PitchCanvas.ActualWidth, 0.025 * PitchCanvas.ActualWidth)
            };
            PitchCanvas.Children.Add(arc);
        }

        /// <summary>
        /// Without a slot label the icon is green and has no label line under the name.
        /// </summary>
        private void CreatePlayerIcon(Player p, double x, double y, string? slotLabel = null)
        {
            // Colour comes from the slot label prefix, checked in this order: GK yellow, back line
            // blue, attack red, everything else green. LWB and RWB reach the defender test before
            // the LW and RW test, so wing-backs are blue.
            Color col = slotLabel?.StartsWith("GK") == true ? Color.FromRgb(234, 179, 8) :
                        slotLabel?.StartsWith("CB") == true || slotLabel?.StartsWith("LB") == true ||
                        slotLabel?.StartsWith("RB") == true || slotLabel?.StartsWith("LWB") == true ||
                        slotLabel?.StartsWith("RWB") == true ? Color.FromRgb(37, 99, 235) :
                        slotLabel?.StartsWith("ST") == true || slotLabel?.StartsWith("LW") == true ||
                        slotLabel?.StartsWith("RW") == true ? Color.FromRgb(220, 38, 38) :
                        Color.FromRgb(5, 150, 105);

            // Tag holds the Player, and the transparent background makes the whole 72-pixel panel
            // clickable, not just the drawn shapes.
            var container = new StackPanel { Width = 72, Tag = p, Cursor = Cursors.Hand };
            container.Background = Brushes.Transparent;

            Grid iconGrid = new Grid { Width = 48, Height = 48, IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center };
            iconGrid.Children.Add(new Ellipse { Width = 48, Height = 48, Fill = new SolidColorBrush(Color.FromArgb(60, 0, 0, 0)), Margin = new Thickness(0, 3, 0, 0) });
            iconGrid.Children.Add(new Ellipse { Width = 48, Height = 48, Fill = new SolidColorBrush(col), Stroke = Brushes.White, StrokeThickness = 2.5 });
            iconGrid.Children.Add(new TextBlock { Text = p.JerseyNumber.ToString(), Foreground = Brushes.White, FontWeight = FontWeights.Bold, FontSize = 17, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
            container.Children.Add(iconGrid);

            string dispName = !string.IsNullOrWhiteSpace(p.Nickname) ? p.Nickname : p.LastName;
            var nameBg = new Border { Background = new SolidColorBrush(Color.FromArgb(175, 0, 0, 0)), CornerRadius = new CornerRadius(4), Padding = new Thickness(4, 1, 4, 1), Margin = new Thickness(0, 3, 0, 0), HorizontalAlignment = HorizontalAlignment.Center };
            nameBg.Child = new TextBlock { Text = dispName, Foreground = Brushes.White, FontSize = 10, FontWeight = FontWeights.SemiBold, HorizontalAlignment = HorizontalAlignment.Center };
            container.Children.Add(nameBg);

            if (slotLabel != null)
                container.Children.Add(new TextBlock { Text = slotLabel, Foreground = new SolidColorBrush(Color.FromArgb(200, 253, 224, 71)), FontSize = 9, HorizontalAlignment = HorizontalAlignment.Center });

            // Offsets centre the 72-pixel-wide panel on x and put y roughly at the middle of the
            // 48-pixel icon.
            Canvas.SetLeft(container, x - 36);
            Canvas.SetTop(container, y - 30);

            // Mouse capture keeps move and up events coming while the pointer is outside the icon,
            // and they bubble to the canvas handlers. The raised Z-index keeps the dragged icon
            // above the others.
            container.MouseLeftButtonDown += (s, e) =>
            {
                _isDragging = true;
                _dragElement = container;
                _clickPosition = e.GetPosition(container);
                container.CaptureMouse();
                Panel.SetZIndex(container, 100);
            };

            PitchCanvas.Children.Add(container);
        }

        // ── Event logging helpers (with optional zone) ────────────────────────

        private void AddEvent(string type, string details, Guid? playerId = null, double zoneX = -1, double zoneY = -1)
        {
            // A missing player id is stored as Guid.Empty, and zone values of -1 mean no zone was
            // picked.
            Timeline.Insert(0, new MatchEvent
            {
                Minute = GetStatMinute(),
                EventType = type,
                Details = details,
                PlayerId = playerId ?? Guid.Empty,
                ZoneX = zoneX,
                ZoneY = zoneY
            });
            // Every logged event also briefly replaces the heading.
            ShowFlashMessage(type + ": " + details);
        }

        // ── Zone-aware event helpers ───────────────────────────────────────────

        /// <summary>
        /// Opens the ZonePickerWindow and returns the picked zone coordinates.
        /// Returns (-1, -1) if dismissed without confirming.
        /// </summary>
        private (double zoneX, double zoneY) AskZone(string eventType, bool fullPitch = false)
        {
            // Modal; ZoneX and ZoneY are read only when the picker reports Confirmed.
            var picker = new ZonePickerWindow(eventType, fullPitch) { Owner = this };
            picker.ShowDialog();
            if (!picker.Confirmed) return (-1, -1);
            return (picker.ZoneX, picker.ZoneY);
        }

        /// <summary>
        /// Returns the minute as it would be written in a match report, counting from 1 and using
        /// stoppage-time notation.
        /// </summary>
        private string GetStatMinute()

        {
            // The +1 turns elapsed time into the current minute. Example: 0 to 59 seconds is
            // minute 1, and 2730 seconds (45:30) gives minute 46.
            int mins = (secondsInPeriod / 60) + 1;
            // First half: minute 46 becomes "45+1'".
            if (matchPeriod == 1) return mins <= 45 ? $"{mins}'" : $"45+{mins - 45}'";
            // Second-half minutes are offset by 45. Example: 2760 seconds gives mins 47, so t = 92
            // and the result is "90+2'".
            if (matchPeriod == 3) { int t = 45 + mins; return t <= 90 ? $"{t}'" : $"90+{t - 90}'"; }
            // Any other period, including half time when substitutions are allowed, is stamped
            // "0'".
            return "0'";
        }

        /// <summary>
        /// Temporarily replaces the heading. Each call starts its own 3-second one-shot timer that
        /// puts back the saved text and the original blue.
        /// </summary>
        private void ShowFlashMessage(string msg)
        {
            txtOpponentName.Text = msg;
            txtOpponentName.Foreground = Brushes.Yellow;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            timer.Tick += (s, e) =>
            {
                txtOpponentName.Text = originalOpponentText;
                txtOpponentName.Foreground = new SolidColorBrush(Color.FromRgb(52, 152, 219));
                timer.Stop();
            };
            timer.Start();
        }

        // ── Team event button ─────────────────────────────────────────────────
        private void btnTeamAction_Click(object sender, RoutedEventArgs e)
        {
            // Same phase rule as the other event buttons. Team events record only which side, with
            // no player or zone.
            if (matchPeriod != 1 && matchPeriod != 3) return;
            string action = (((Button)sender).Content?.ToString() ?? "").Trim();
            bool? isOpponent = AskTeam(action);
            if (isOpponent == null) return;
            AddEvent(action, isOpponent == true ? "Opponent" : ourTeamName);
        }

        // ── Custom events ─────────────────────────────────────────────────────
        private void btnCustomEvent_Click(object sender, RoutedEventArgs e)
        {
            if (matchPeriod != 1 && matchPeriod != 3) return;
            var btn = (Button)sender;
            string eventLabel = btn.Content?.ToString() ?? "";
            // The configured event name set in the constructor is read from Tag; Content is a
            // TextBlock, so Tag supplies the real label.
            string eventType = btn.Tag?.ToString() ?? eventLabel.Trim();
            // First asks Personal or Team: Personal goes on to a player and zone, and Team goes on
            // to which side.
            bool? isPersonal = AskEventType(eventType);
            if (isPersonal == null) return;

            if (isPersonal == true)
            {
                Player? player = PickPlayer("Select player — " + eventType);
                if (player == null) return;
                string name = !string.IsNullOrEmpty(player.Nickname) ? player.Nickname : player.LastName;
                var (zx, zy) = AskZone(eventType, fullPitch: false);
                AddEvent(eventType, name, player.Id, zx, zy);
            }
            else
            {
                bool? isOpponent = AskTeam(eventType);
                if (isOpponent == null) return;
                AddEvent(eventType, isOpponent == true ? "Opponent" : ourTeamName);
            }
        }

        /// <summary>
        /// Returns true for Personal, false for Team and null if the window is closed.
        /// </summary>
        private bool? AskEventType(string eventLabel)
        {
            bool? result = null;
            var win = new Window
            {
                Title = eventLabel,
                Width = 300,
                Height = 180,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this,
                Background = new SolidColorBrush(Color.FromRgb(30, 39, 46)),
                ResizeMode = ResizeMode.NoResize
            };
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock
            {
                Text = eventLabel,
                Foreground = Brushes.White,
                FontSize = 15,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 16)
            });
            var bRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            var btnPersonal = MakeDialogButton("👤  Personal", "#7C3AED");
            btnPersonal.Click += (s, e) => { result = true; win.Close(); };
            var btnTeam = MakeDialogButton("👥  Team", "#374151");
            btnTeam.Click += (s, e) => { result = false; win.Close(); };
            bRow.Children.Add(btnPersonal);
            bRow.Children.Add(new Border { Width = 12 });
            bRow.Children.Add(btnTeam);
            panel.Children.Add(bRow);
            win.Content = panel;
            win.ShowDialog();
            return result;
        }

        // ── Goal ──────────────────────────────────────────────────────────────
        private void btnGoal_Click(object sender, RoutedEventArgs e)
        {
            if (matchPeriod != 1 && matchPeriod != 3) return;
            // GoalWindow gets the current pitch players, so players sent off or substituted off
            // cannot be chosen as scorer.
            GoalWindow gw = new GoalWindow(pitchPlayers, ourTeamName, _opponent);
            gw.Owner = this;
            if (gw.ShowDialog() == true)
            {
                // The opponent score goes up without a scorer or zone being asked.
                if (gw.IsOpponentGoal)
                {
                    opponentGoals++;
                    AddEvent("Goal", "Opponent");
                }
                else
                {
                    ourGoals++;
                    var scorer = gw.Scorer;
                    // A null scorer is logged as "Unknown" with a null player id, which AddEvent
                    // stores as Guid.Empty.
                    string name = !string.IsNullOrEmpty(scorer?.Nickname) ? scorer!.Nickname : scorer?.LastName ?? "Unknown";
                    // The zone is asked after the goal is counted, so dismissing the picker still
                    // records the goal, just without a zone.
                    var (zx, zy) = AskZone("Goal", fullPitch: false);
                    AddEvent("Goal", name, scorer?.Id, zx, zy);

                    var assist = gw.Assistant;
                    if (assist != null)
                    {
                        string aName = !string.IsNullOrEmpty(assist.Nickname) ? assist.Nickname : assist.LastName;
                        // The assist gets its own zone prompt and its own timeline row, inserted
                        // above the goal row.
                        var (azx, azy) = AskZone("Assist", fullPitch: false);
                        AddEvent("Assist", aName, assist.Id, azx, azy);
                    }
                }
                // Runs for both sides, so the score always matches the counters.
                txtScore.Text = $"{ourGoals} - {opponentGoals}";
            }
        }

        // ── Timer ─────────────────────────────────────────────────────────────
        private void GameTimer_Tick(object sender, EventArgs e) { secondsInPeriod++; UpdateClockDisplay(); }

        /// <summary>
        /// The clock shows elapsed time, with no +1 as in GetStatMinute. Example: 2705 seconds in
        /// the first half is min 45 and shows "45+0:05", while the event stamp for that moment is
        /// "45+1'".
        /// </summary>
        private void UpdateClockDisplay()
        {
            int sec = secondsInPeriod % 60;
            int min = secondsInPeriod / 60;
            string minuteStr;
            // In the second half the minutes are offset by 45. Example: 2700 seconds gives t = 90
            // and shows "90+0:00".
            if (matchPeriod == 3) { int t = 45 + min; minuteStr = t >= 90 ? $"90+{t - 90}" : t.ToString("D2"); }
            else minuteStr = min >= 45 ? $"45+{min - 45}" : min.ToString("D2");
            txtGameMinute.Text = $"{minuteStr}:{sec:D2}";
        }

        /// <summary>
        /// Moves the phase forward one step per click: 0→1 and 2→3 start a half and reset the
        /// clock; 1→2 stops for half time; 3→4 ends the match and disables the button.
        /// </summary>
        public void btnTimeController_Click(object sender, RoutedEventArgs e)
        {
            // Elapsed time is zeroed before the timer starts, so each half counts from 00:00 and
            // the second half is offset only by display code.
            if (matchPeriod == 0 || matchPeriod == 2)
            {
                secondsInPeriod = 0; gameTimer.Start(); matchPeriod++;
                btnTimeController.Content = matchPeriod == 1 ? "END 1st HALF" : "FINISH MATCH";
                btnTimeController.Background = Brushes.DarkRed;
                txtMatchPeriod.Text = matchPeriod == 1 ? "1st HALF" : "2nd HALF";
            }
            else if (matchPeriod == 1)
            {
                // Stopping the timer freezes secondsInPeriod at its first-half value until the
                // second half resets it.
                gameTimer.Stop(); matchPeriod = 2;
                btnTimeController.Content = "START 2nd HALF"; btnTimeController.Background = Brushes.DarkGreen;
                txtMatchPeriod.Text = "HALF TIME";
            }
            else { gameTimer.Stop(); matchPeriod = 4; btnTimeController.Content = "MATCH ENDED"; btnTimeController.IsEnabled = false; }
        }

        /// <summary>
        /// The element is placed so the grab point stays under the cursor; the new position lives
        /// only on the canvas.
        /// </summary>
        private void PitchCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging && _dragElement != null)
            {
                var p = e.GetPosition(PitchCanvas);
                Canvas.SetLeft(_dragElement, p.X - _clickPosition.X);
                Canvas.SetTop(_dragElement, p.Y - _clickPosition.Y);
            }
        }

        /// <summary>
        /// Clears drag state and puts the icon back at Z-index 0. Slot data is not updated, so the
        /// next redraw returns the icon to its slot.
        /// </summary>
        private void PitchCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging && _dragElement != null)
            {
                _isDragging = false; _dragElement.ReleaseMouseCapture();
                Panel.SetZIndex(_dragElement, 0); _dragElement = null;
            }
        }

        // ── Substitution ──────────────────────────────────────────────────────
        private void btnSub_Click(object sender, RoutedEventArgs e)
        {
            // Substitutions are also allowed at half time (period 2), and those are stamped "0'"
            // by GetStatMinute.
            if (matchPeriod != 1 && matchPeriod != 2 && matchPeriod != 3)
            { MessageBox.Show("Substitutions can only be made during a match or at half time."); return; }

            // Formation names and slot layouts come from the application's main window. If it is
            // not a MainWindow, the formation list holds only the one in play.
            var mainWin = Application.Current.MainWindow as MainWindow;
            string currentFormation = _currentFormation;
            // Formations are offered only for the current number of players on the pitch, so after
            // a red card the choices match the smaller side.
            var formationsList = mainWin?.GetFormationsForCount(pitchPlayers.Count) ?? new List<string> { currentFormation };

            // The current slot positions are also passed as FormationSlot values so the dialog can
            // show the present layout.
            var win = new SubstitutionWindow(
                pitchPlayers, benchPlayers, _isMultiSubs, _substitutedIn,
                _positionAssignments, _slotPositions, _slotPositions.Select(kv => new FormationSlot(kv.Key, kv.Value.X, kv.Value.Y)).ToList(),
                currentFormation, formationsList)
            { Owner = this };
            if (win.ShowDialog() != true) return;
            _currentFormation = win._currentFormation;

            // Mixed change or positions-only change — update slot mapping directly
            if (win.PositionsOnly || win.Substitutions.Count == 0)
            {
                // Without player swaps, only positions or the formation changed: the window's
                // assignments are copied, slot coordinates for the chosen formation are loaded,
                // and the reverse map is rebuilt from scratch.
                _positionAssignments = new Dictionary<string, Player?>(win._positionAssignments);
                if (Application.Current.MainWindow is MainWindow mw2)
                {
                    // If the main window cannot be read, the old slot coordinates stay, even if
                    // the formation name changed.
                    var newSlotDefs = mw2.GetSlotsForFormation(win._currentFormation);
                    _slotPositions = newSlotDefs.ToDictionary(s => s.Label, s => (s.RelX, s.RelY));
                }
                _playerSlotMap.Clear();
                foreach (var kv in _positionAssignments)
                {
                    if (kv.Value != null)
                        _playerSlotMap[kv.Value.Id] = kv.Key;
                }
                
                DrawTacticalLineup();
                return;
            }

            // Taken once, so every swap confirmed in this dialog gets the same minute.
            string statMinute = GetStatMinute();

            foreach (var (playerOut, playerIn) in win.Substitutions)
            {
                // Moves the incoming player into the slot the window gave them. When the main
                // window is available, this mapping is replaced by the full rebuild after the
                // loop.
                if (_playerSlotMap.TryGetValue(playerOut.Id, out string? slotLabel))
                {
                    _playerSlotMap.Remove(playerOut.Id);
                    // FirstOrDefault on a dictionary returns a default pair with a null Key when
                    // there is no match, so the check below skips players without a slot.
                    var kv = win._positionAssignments.FirstOrDefault(p => p.Value?.Id == playerIn.Id);
                    if (kv.Key != null)
                    {
                        _positionAssignments[kv.Key] = playerIn;
                        _playerSlotMap[playerIn.Id] = kv.Key;
                    }
                }

                // The players swap lists, so the player going off becomes available on the bench
                // again.
                pitchPlayers.Remove(playerOut);
                pitchPlayers.Add(playerIn);
                benchPlayers.Remove(playerIn);
                benchPlayers.Add(playerOut);
                // Recorded so later SubstitutionWindow calls receive every player brought on so
                // far, and in standard mode every player taken off, who may not re-enter.
                if (!_isMultiSubs) _substitutedIn.Add(playerOut.Id);
                _substitutedIn.Add(playerIn.Id);

                string outName = string.IsNullOrEmpty(playerOut.Nickname) ? playerOut.LastName : playerOut.Nickname;
                string inName = string.IsNullOrEmpty(playerIn.Nickname) ? playerIn.LastName : playerIn.Nickname;
                // Substitutions are inserted directly rather than through AddEvent, so they carry
                // no player id or zone.
                Timeline.Insert(0, new MatchEvent { Minute = statMinute, EventType = "SUB", Details = $"OUT: {outName}  →  IN: {inName}" });
                ShowFlashMessage($"SUB: {outName} → {inName}");
            }

            // Refresh slot positions from the formation so swapped players land on formation slots
            if (mainWin != null)
            {
                // Reloads slot coordinates for the formation chosen in the dialog and takes the
                // dialog's full assignments, then rebuilds the reverse map to match.
                var newSlotDefs = mainWin.GetSlotsForFormation(win._currentFormation);
                _slotPositions = newSlotDefs.ToDictionary(s => s.Label, s => (s.RelX, s.RelY));
                _positionAssignments = new Dictionary<string, Player?>(win._positionAssignments);
                _playerSlotMap.Clear();
                foreach (var kv in _positionAssignments)
                {
                    if (kv.Value != null)
                        _playerSlotMap[kv.Value.Id] = kv.Key;
                }
            }

            DrawTacticalLineup();
        }

        // ── Save & Exit ───────────────────────────────────────────────────────
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // The file is written only after the final whistle (period 4); closing earlier
            // discards the match.
            if (matchPeriod == 4) SaveMatchToDisk();
            this.Close();
        }

        /// <summary>
        /// Writes the match as indented JSON to Documents\board4Football\Matches, named by a new
        /// Guid, so each save creates a new file. Any exception is reported in a message box, not
        /// thrown.
        /// </summary>
        private void SaveMatchToDisk()
        {
            try
            {
                // Returns without writing or any message if the application's main window is not a
                // MainWindow.
                if (!(Application.Current.MainWindow is MainWindow)) return;
                string folder = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "board4Football", "Matches");
                System.IO.Directory.CreateDirectory(folder);
                // The match date is the current day, and events are saved in timeline order, which
                // is newest first.
                var match = new Match
                {
                    Id = Guid.NewGuid(),
                    Opponent = _opponent,
                    MatchDate = DateTime.Today,
                    Type = _matchType,
                    GoalsFor = ourGoals,
                    GoalsAgainst = opponentGoals,
                    IsFinished = true,
                    StartingLineupIds = _startingIds,
                    SubstitutesIds = _benchIds,
                    Events = Timeline.ToList()
                };
                string json = System.Text.Json.JsonSerializer.Serialize(match,
                    new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
                // The folder was created just above, so only write errors such as permissions
                // reach the catch.
                System.IO.File.WriteAllText(System.IO.Path.Combine(folder, $"{match.Id}.json"), json);
            }
            catch (Exception ex) { MessageBox.Show("Could not save match: " + ex.Message); }
        }

    }
}
