/*
 * Runs a modal substitution editor over copies of the caller's lineup and slot layout, so changes
 * stay local until the caller reads them after the dialog closes. The constructor copies the lists
 * and the label-to-player map. The canvas is redrawn from that map after every drag, drop or
 * formation change. Bench players dropped on the pitch either replace the nearest occupied slot,
 * counted against the per-round limit and logged, or fill the nearest empty slot. Placed players
 * can be dragged between slots, and the formation combo refills slots from the on-pitch list.
 * Confirm and Apply positions close with DialogResult true, and the caller reads Substitutions and
 * PositionsOnly.
 */
using FootballBoardV1.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FootballBoardV1
{
    public partial class SubstitutionWindow : Window
    {
        /// <summary>
        /// Working copies of the caller's lists; drops and substitutions move players between these
        /// two.
        /// </summary>
        private List<Player>      _onPitch;
        private List<Player>      _onBench;
        private readonly bool     _isMultiSubs;
        /// <summary>
        /// Ids of players already used in a substitution. Like the lists, this set is a copy, so
        /// the caller marks only the substitutions of an accepted dialog.
        /// </summary>
        private readonly HashSet<Guid> _substitutedIn;

        // Pitch slot positions shared with MainWindow
        private Dictionary<string, (double relX, double relY)> _slotPositions;

        // Formation slots for the subs pitch
        private List<FormationSlot> _currentSlots = new();
        public string _currentFormation = "";
        private List<string> _availableFormations = new();

        /// <summary>
        /// Each accepted replacement in order, as an (Out, In) pair.
        /// </summary>
        public List<(Player Out, Player In)> Substitutions { get; private set; } = new();

        // Mirror of main pitch position assignments: label → Player
        public Dictionary<string, Player> _positionAssignments;

        /// <summary>
        /// Newest entries are inserted at index 0, so the log panel shows the latest change first.
        /// </summary>
        private ObservableCollection<string> _subLog = new();
        public int SubCount { get; private set; } = 1;
        /// <summary>
        /// Counts replacements made through MakeSubstitution and is compared against the checked
        /// radio button's limit before each one.
        /// </summary>
        private int  _pendingSubCount = 0;
        /// <summary>
        /// Stays true until the constructor has set the combo's initial selection, so that
        /// SelectionChanged does not redistribute players.
        /// </summary>
        private bool _initializing = true;

        // Drag state
        private Player   _listDragCandidate;
        /// <summary>
        /// Window-relative mouse-down point, used to tell a click from the start of a bench drag.
        /// </summary>
        private Point    _listDragStartPos;
        private FrameworkElement _pitchDragElement;
        private Player   _pitchDragPlayer;
        /// <summary>
        /// Cursor position inside the dragged slot panel at mouse-down, so the panel keeps its grip
        /// point while following the cursor.
        /// </summary>
        private Point    _pitchDragOffset;

        /// <summary>
        /// The caller's collections are copied here, except availableFormations, which is used as
        /// given.
        /// </summary>
        public SubstitutionWindow(
            List<Player>              onPitch,
            List<Player>              onBench,
            bool                      isMultiSubs,
            HashSet<Guid>             substitutedIn,
            // Main pitch data — passed in so the mini pitch mirrors it
            Dictionary<string, Player> positionAssignments,
            Dictionary<string, (double relX, double relY)> slotPositions,
            List<FormationSlot>       currentSlots,
            string                    currentFormation,
            List<string>              availableFormations)
        {
            InitializeComponent();

            _onPitch      = new List<Player>(onPitch);
            _onBench      = new List<Player>(onBench);
            _isMultiSubs  = isMultiSubs;
            _substitutedIn = new HashSet<Guid>(substitutedIn);

            // Clone so we can preview changes without touching main pitch
            _positionAssignments = new Dictionary<string, Player>(positionAssignments);
            _slotPositions       = new Dictionary<string, (double, double)>(slotPositions);
            _currentSlots        = new List<FormationSlot>(currentSlots);
            _currentFormation    = currentFormation;
            _availableFormations = availableFormations;

            lstBench.ItemsSource = _onBench;
            lstSubLog.ItemsSource = _subLog;
            // The on-pitch panel gets a sorted snapshot rather than the list itself, so it changes
            // only when RefreshLists rebinds it.
            lstOnPitch.ItemsSource = _onPitch.OrderBy(p => p.JerseyNumber).ToList();

            cmbSubFormation.ItemsSource    = _availableFormations;
            cmbSubFormation.SelectedItem   = _currentFormation;

            txtSubModeInfo.Text = _isMultiSubs
                ? "ℹ Multi-subs: players can re-enter freely."
                : "Standard: once a player leaves, they cannot re-enter.";

            // The pitch is drawn on Loaded because the canvas has no ActualWidth or ActualHeight
            // before layout.
            _initializing = false;
            SubPitchCanvas.Loaded += (s, e) => DrawSubPitch();
        }

        // ── Pitch drawing ────────────────────────────────────────────

        private void SubPitchCanvas_SizeChanged(object s, SizeChangedEventArgs e)
            => DrawSubPitch();

        /// <summary>
        /// Rebuilds the whole canvas: markings first, then one slot panel per formation slot,
        /// placed by scaling RelX and RelY by the canvas size. A slot with RelX 0.5 on a 400 px
        /// wide canvas is centred at x = 200.
        /// </summary>
        private void DrawSubPitch()
        {
            SubPitchCanvas.Children.Clear();
            double pw = SubPitchCanvas.ActualWidth;
            double ph = SubPitchCanvas.ActualHeight;
            // Skips drawing before layout or when collapsed, since the markings and slots would
            // pile up at the origin.
            if (pw < 10 || ph < 10) return;

            DrawLines(pw, ph);

            foreach (var slot in _currentSlots)
            {
                double cx = slot.RelX * pw;
                double cy = slot.RelY * ph;
                // A missing label leaves assigned null, so the slot is drawn as an empty "+"
                // marker.
                _positionAssignments.TryGetValue(slot.Label, out var assigned);
                DrawSubSlot(slot.Label, cx, cy, assigned);
            }
        }

        /// <summary>
        /// Draws faint pitch markings as canvas children, all in proportions of the current size so
        /// they scale with the window.
        /// </summary>
        private void DrawLines(double w, double h)
        {
            void L(double x1, double y1, double x2, double y2)
            {
                var ln = new Line { X1=x1, Y1=y1, X2=x2, Y2=y2,
                    Stroke = new SolidColorBrush(Color.FromArgb(55,255,255,255)),
                    StrokeThickness=1.5 };
                SubPitchCanvas.Children.Add(ln);
            }
            void R(double x, double y, double rw, double rh)
            {
                var r = new Rectangle { Width=rw, Height=rh,
                    Stroke=new SolidColorBrush(Color.FromArgb(45,255,255,255)),
                    StrokeThickness=1.5, Fill=Brushes.Transparent };
                Canvas.SetLeft(r, x); Canvas.SetTop(r, y);
                SubPitchCanvas.Children.Add(r);
            }

            // Touchlines sit 4% in from each edge; the fifth line is the halfway line at
            // mid-height.
            double mx = 0.04, my = 0.04;
            L(mx*w, my*h, (1-mx)*w, my*h);
            L(mx*w, (1-my)*h, (1-mx)*w, (1-my)*h);
            L(mx*w, my*h, mx*w, (1-my)*h);
            L((1-mx)*w, my*h, (1-mx)*w, (1-my)*h);
            L(mx*w, h*0.5, (1-mx)*w, h*0.5);

            // The centre circle radius is 9% of the width: on a 500 px canvas it is 45 px, so the
            // ellipse is 90 px across.
            double cr = 0.09*w;
            var circ = new Ellipse { Width=cr*2, Height=cr*2,
                Stroke=new SolidColorBrush(Color.FromArgb(45,255,255,255)),
                StrokeThickness=1.5, Fill=Brushes.Transparent };
            Canvas.SetLeft(circ, w*0.5-cr); Canvas.SetTop(circ, h*0.5-cr);
            SubPitchCanvas.Children.Add(circ);

            // Only the bottom end gets the large and small boxes, 50% and 22% of the width wide,
            // standing on the bottom line.
            R((w-0.50*w)/2, (1-my)*h-0.17*h, 0.50*w, 0.17*h);
            R((w-0.22*w)/2, (1-my)*h-0.07*h, 0.22*w, 0.07*h);
            // The two goal rectangles lie just outside the top and bottom lines, 2.5% of the
            // height deep.
            R((w-0.18*w)/2, (1-my)*h,        0.18*w, 0.025*h);
            R((w-0.18*w)/2, my*h-0.025*h,    0.18*w, 0.025*h);
        }

        /// <summary>
        /// Builds one slot marker: a coloured circle with the jersey number or "+", then the name
        /// and label for filled slots, or just the label for empty ones.
        /// </summary>
        private void DrawSubSlot(string label, double cx, double cy, Player assigned)
        {
            bool hasPlayer    = assigned != null;
            // Colour is picked from the label prefix in this order: GK yellow, back blue, attacker
            // red, anything else green. "LWB" also starts with "LW", but the back test is checked
            // first, so a left wing-back is blue.
            bool isPitch      = label.StartsWith("ST") || label.StartsWith("LW") || label.StartsWith("RW");
            bool isBack       = label.StartsWith("CB") || label.StartsWith("LB") || label.StartsWith("RB") ||
                                label.StartsWith("LWB")|| label.StartsWith("RWB");

            Color c = label.StartsWith("GK")  ? Color.FromRgb(234,179,  8) :
                      isBack                   ? Color.FromRgb( 37, 99,235) :
                      isPitch                  ? Color.FromRgb(220, 38, 38) :
                                                 Color.FromRgb(  5,150,105);

            // Tag holds the slot label, and the transparent background makes the whole 72 px wide
            // panel hit-testable for dragging.
            var sp = new StackPanel { Width=72, HorizontalAlignment=System.Windows.HorizontalAlignment.Center,
                Cursor = hasPlayer ? Cursors.SizeAll : Cursors.Arrow,
                Tag = label, Background = Brushes.Transparent };

            // The circle ignores hits so that clicks reach the enclosing panel's handler.
            var circle = new Grid { Width=48, Height=48, HorizontalAlignment=System.Windows.HorizontalAlignment.Center, IsHitTestVisible=false };
            circle.Children.Add(new Ellipse
            {
                Fill        = hasPlayer ? new SolidColorBrush(c) : new SolidColorBrush(Color.FromArgb(130,15,15,50)),
                Stroke      = hasPlayer ? Brushes.White : new SolidColorBrush(Color.FromArgb(180,255,255,255)),
                StrokeThickness = hasPlayer ? 2.5 : 1.5
            });
            circle.Children.Add(new TextBlock
            {
                Text = hasPlayer ? assigned.JerseyNumber.ToString() : "+",
                Foreground = Brushes.White,
                FontWeight = hasPlayer ? FontWeights.Bold : FontWeights.Normal,
                FontSize = hasPlayer ? 16 : 20,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment   = System.Windows.VerticalAlignment.Center
            });
            sp.Children.Add(circle);

            if (hasPlayer)
            {
                // Nickname is shown when non-empty; otherwise the last name.
                string shortName = !string.IsNullOrEmpty(assigned.Nickname) ? assigned.Nickname : assigned.LastName;
                var nb = new System.Windows.Controls.Border {
                    Background   = new SolidColorBrush(Color.FromArgb(170,0,0,0)),
                    CornerRadius = new System.Windows.CornerRadius(4),
                    Padding      = new System.Windows.Thickness(4,1,4,1),
                    Margin       = new System.Windows.Thickness(0,2,0,0),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
                nb.Child = new TextBlock { Text=shortName, Foreground=Brushes.White,
                    FontSize=10, FontWeight=FontWeights.SemiBold,
                    HorizontalAlignment=System.Windows.HorizontalAlignment.Center };
                sp.Children.Add(nb);
                sp.Children.Add(new TextBlock { Text=label,
                    Foreground=new SolidColorBrush(Color.FromArgb(180,253,224,71)),
                    FontSize=9, HorizontalAlignment=System.Windows.HorizontalAlignment.Center });
                // Drag from mini pitch
                sp.MouseLeftButtonDown += (s, e) =>
                {
                    // Starts a move within the pitch. Capturing the mouse keeps the move and
                    // release events coming while the cursor is over other children, and the
                    // raised z-index draws the panel above the other slots.
                    _pitchDragElement = sp;
                    _pitchDragPlayer  = assigned;
                    _pitchDragOffset  = e.GetPosition(sp);
                    sp.CaptureMouse();
                    Panel.SetZIndex(sp, 99);
                    e.Handled = true;
                };
            }
            else
            {
                sp.Children.Add(new TextBlock { Text=label,
                    Foreground=new SolidColorBrush(Color.FromArgb(180,255,255,255)),
                    FontSize=10, HorizontalAlignment=System.Windows.HorizontalAlignment.Center });
            }

            // Centres the 72 px panel on the slot's x and places its top 30 px above the slot's y.
            Canvas.SetLeft(sp, cx - 36);
            Canvas.SetTop(sp, cy - 30);
            SubPitchCanvas.Children.Add(sp);
        }

        // ── Drag from bench list ──────────────────────────────────────

        private void lstBench_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the candidate from the row under the mouse, which the ListBox has not yet
            // selected; the actual drag waits for enough mouse movement.
            _listDragStartPos  = e.GetPosition(null);
            _listDragCandidate = (ItemsControl.ContainerFromElement(lstBench, (DependencyObject)e.OriginalSource) as ListBoxItem)?.DataContext as Player;
        }

        private void lstBench_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Drags start only while the left button is still down after a bench press.
            if (e.LeftButton != MouseButtonState.Pressed || _listDragCandidate == null) return;
            var diff = e.GetPosition(null) - _listDragStartPos;
            // Movement under 5 px on both axes counts as a click. A 6 px move on either axis
            // starts the drag.
            if (Math.Abs(diff.X) < 5 && Math.Abs(diff.Y) < 5) return;

            // In standard mode a player already in _substitutedIn is refused before a drag starts,
            // and the candidate is cleared so the message is not shown again on the next move.
            if (!_isMultiSubs && _substitutedIn.Contains(_listDragCandidate.Id))
            {
                MessageBox.Show(
                    $"{(string.IsNullOrEmpty(_listDragCandidate.Nickname) ? _listDragCandidate.LastName : _listDragCandidate.Nickname)} cannot re-enter — Standard substitution rules apply.",
                    "Not allowed", MessageBoxButton.OK, MessageBoxImage.Warning);
                _listDragCandidate = null;
                return;
            }
            // DoDragDrop blocks until the drop finishes, so clearing the candidate afterwards ends
            // this gesture.
            DragDrop.DoDragDrop(lstBench,
                new DataObject("BenchPlayer", _listDragCandidate), DragDropEffects.Move);
            _listDragCandidate = null;
        }

        // ── Drop onto mini pitch ──────────────────────────────────────

        private void SubPitchCanvas_DragOver(object sender, DragEventArgs e)
        {
            // Accepts both drag formats for the move cursor, though Drop acts only on bench
            // players.
            bool ok = e.Data.GetDataPresent("BenchPlayer") || e.Data.GetDataPresent("PitchPlayer");
            e.Effects = ok ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Handles a bench player released on the canvas. Pitch positions are compared in pixels,
        /// using the slots' relative coordinates scaled to the current size.
        /// </summary>
        private void SubPitchCanvas_Drop(object sender, DragEventArgs e)
        {
            var pos = e.GetPosition(SubPitchCanvas);
            double pw = SubPitchCanvas.ActualWidth, ph = SubPitchCanvas.ActualHeight;

            if (e.Data.GetDataPresent("BenchPlayer"))
            {
                var inPlayer = e.Data.GetData("BenchPlayer") as Player;
                if (inPlayer == null) return;

                // Nearest occupied slot within range
                FormationSlot slot = null; double bestDist = 80;
                // Only occupied slots within 80 px are candidates. A drop 50 px from a filled slot
                // replaces its player, while one 90 px away falls through to the empty-slot
                // search.
                foreach (var candidate in _currentSlots)
                {
                    if (!_positionAssignments.TryGetValue(candidate.Label, out var occupant) || occupant == null) continue;
                    double d = Dist(pos, candidate.RelX*pw, candidate.RelY*ph);
                    if (d < bestDist) { bestDist = d; slot = candidate; }
                }

                // An empty slot is filled directly: the player moves from the bench list to the
                // pitch list, with no log entry, no pending-count increase and no Substitutions
                // record.
                if (slot == null)
                {
                    // No occupied slot nearby — assign to nearest free slot
                    var freeSlot = FindNearestFreeSlot(pos, pw, ph);
                    if (freeSlot == null) return;
                    _positionAssignments[freeSlot.Label] = inPlayer;
                    _onBench.Remove(inPlayer); _onPitch.Add(inPlayer);
                }
                else
                {
                    // The occupied-slot loop above skipped null occupants, so outPlayer is
                    // non-null here.
                    var outPlayer = _positionAssignments[slot.Label];
                    MakeSubstitution(outPlayer, inPlayer, slot.Label);
                }
            }
            DrawSubPitch();
            RefreshLists();
        }

        private void MakeSubstitution(Player outPlayer, Player inPlayer, string slotLabel)
        {
            // The limit is read from the radio buttons at call time. When the limit is already
            // used, the method returns before changing anything, so the pitch stays as it was.
            int allowed = rdoCount3?.IsChecked == true ? 3 : rdoCount2?.IsChecked == true ? 2 : 1;
            if (_pendingSubCount >= allowed)
            {
                MessageBox.Show($"You've reached the substitution limit ({allowed}).\nConfirm or change the count.",
                    "Limit reached", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The slot, both lists, the used-id set, the log and Substitutions are updated
            // together, so the pitch drawing, the side panels and the caller's result stay in
            // step.
            _positionAssignments[slotLabel] = inPlayer;
            _onPitch.Remove(outPlayer); _onPitch.Add(inPlayer);
            _onBench.Remove(inPlayer);  _onBench.Add(outPlayer);

            // The outgoing player is marked only in standard mode, which is what blocks re-entry
            // in the bench drag check. The incoming player is always marked.
            if (!_isMultiSubs) _substitutedIn.Add(outPlayer.Id);
            _substitutedIn.Add(inPlayer.Id);

            string outName = string.IsNullOrEmpty(outPlayer.Nickname) ? outPlayer.LastName : outPlayer.Nickname;
            string inName  = string.IsNullOrEmpty(inPlayer.Nickname)  ? inPlayer.LastName  : inPlayer.Nickname;
            _subLog.Insert(0, $"OUT #{outPlayer.JerseyNumber} {outName}  →  IN #{inPlayer.JerseyNumber} {inName}");

            Substitutions.Add((outPlayer, inPlayer));
            _pendingSubCount++;
            // Confirm becomes clickable after the first counted substitution.
            btnConfirmSub.IsEnabled = _pendingSubCount > 0;
        }

        // ── Pitch dragging (move within mini pitch) ───────────────────

        private void SubPitchCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves the captured panel so the grip point stays under the cursor. These events
            // arrive from the captured slot panel and bubble up to the canvas.
            if (e.LeftButton != MouseButtonState.Pressed || _pitchDragElement == null) return;
            var pos = e.GetPosition(SubPitchCanvas);
            Canvas.SetLeft(_pitchDragElement, pos.X - _pitchDragOffset.X);
            Canvas.SetTop(_pitchDragElement,  pos.Y - _pitchDragOffset.Y);
        }

        private void SubPitchCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only when a placed player was pressed on the mini pitch; other releases on the
            // canvas do nothing.
            if (_pitchDragElement == null || _pitchDragPlayer == null) return;
            var pos = e.GetPosition(SubPitchCanvas);
            double pw = SubPitchCanvas.ActualWidth, ph = SubPitchCanvas.ActualHeight;

            // Find which slot (if any) the player was dragged away from
            string originLabel = _positionAssignments
                .FirstOrDefault(kv => kv.Value?.Id == _pitchDragPlayer.Id).Key;

            // The origin is the first key whose player has the dragged player's Id, or null if
            // none does. The target is any slot within 70 px, filled or empty. Releasing on the
            // origin or far from every slot changes nothing, and the redraw snaps the panel back.
            var target = FindNearestSlot(pos, pw, ph, 70);
            if (target != null && target.Label != originLabel)
            {
                // Swap: put display of current occupant back into origin
                _positionAssignments.TryGetValue(target.Label, out var current);
                // When the target is filled the two players swap; when it is empty the origin is
                // left empty.
                if (current != null && originLabel != null)
                    _positionAssignments[originLabel] = current;
                else if (current == null && originLabel != null)
                    _positionAssignments[originLabel] = null;

                _positionAssignments[target.Label] = _pitchDragPlayer;
            }

            // Capture is released and drag state cleared on every drag release, including ones
            // that changed nothing.
            _pitchDragElement?.ReleaseMouseCapture();
            _pitchDragElement = null;
            _pitchDragPlayer  = null;
            DrawSubPitch();
        }

        // ── Formation change inside window ────────────────────────────

        private void cmbSubFormation_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Ignores the selection set by the constructor, so opening the dialog keeps the
            // caller's current assignments.
            if (_initializing) return;
            string f = cmbSubFormation.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(f)) return;
            _currentFormation = f;
            var main = Application.Current.MainWindow as MainWindow;
            if (main == null) return;
            // Slots for the new formation come from the application's MainWindow. If that window
            // is not a MainWindow, only the stored formation name changes.
            _currentSlots = main.GetSlotsForFormation(_currentFormation);
            // Re-distribute current on-pitch players into new slots
            var pitchPlayers = new Queue<Player>(_onPitch.OrderBy(p => p.JerseyNumber));
            // Players are refilled into slots in jersey-number order, so earlier manual placements
            // are lost. With 11 slots and 12 players the highest number gets no slot; with fewer
            // players the trailing slots stay empty.
            _positionAssignments.Clear();
            foreach (var slot in _currentSlots)
            {
                if (pitchPlayers.Count == 0) break;
                _positionAssignments[slot.Label] = pitchPlayers.Dequeue();
            }
            DrawSubPitch();
        }

        private void SubCount_Changed(object sender, RoutedEventArgs e)
        {
            if (rdoCount3 == null) return;   // ← guard against early firing
            // Maps the checked button to 1, 2 or 3 and updates the caption, for example "Up to 3
            // substitutions".
            SubCount = rdoCount3?.IsChecked == true ? 3 : rdoCount2?.IsChecked == true ? 2 : 1;
            if (txtSubCountNote != null)
                txtSubCountNote.Text = SubCount == 1 ? "1 substitution at a time" : $"Up to {SubCount} substitutions";
        }

        // ── Refresh lists ─────────────────────────────────────────────

        private void RefreshLists()
        {
            // Clearing ItemsSource first makes each control rebuild from a fresh sorted snapshot
            // of the working lists.
            lstBench.ItemsSource  = null;
            lstBench.ItemsSource  = _onBench.OrderBy(p => p.JerseyNumber).ToList();
            lstOnPitch.ItemsSource = null;
            lstOnPitch.ItemsSource = _onPitch.OrderBy(p => p.JerseyNumber).ToList();
        }

        // ── Nearest helpers ───────────────────────────────────────────

        private FormationSlot FindNearestSlot(Point pos, double w, double h, double maxDist)
        {
            // Starting the best distance at maxDist limits results to slots strictly closer than
            // that; with none in range the result is null.
            FormationSlot best = null; double bestDist = maxDist;
            foreach (var slot in _currentSlots)
            {
                double d = Dist(pos, slot.RelX*w, slot.RelY*h);
                if (d < bestDist) { bestDist = d; best = slot; }
            }
            return best;
        }

        private FormationSlot FindNearestFreeSlot(Point pos, double w, double h)
        {
            // Considers only unassigned or null slots, at any distance; returns null when every
            // slot is filled.
            FormationSlot best = null; double bestDist = double.MaxValue;
            foreach (var slot in _currentSlots)
            {
                _positionAssignments.TryGetValue(slot.Label, out var p);
                if (p != null) continue;
                double d = Dist(pos, slot.RelX*w, slot.RelY*h);
                if (d < bestDist) { bestDist = d; best = slot; }
            }
            return best;
        }

        /// <summary>
        /// Straight-line pixel distance; a point 3 px across and 4 px down from a slot is 5 px
        /// away.
        /// </summary>
        private static double Dist(Point p, double x, double y) =>
            Math.Sqrt(Math.Pow(p.X-x,2) + Math.Pow(p.Y-y,2));

        // ── Actions ───────────────────────────────────────────────────

        public bool PositionsOnly { get; private set; }

        private void BtnApplyPositions_Click(object sender, RoutedEventArgs e)
        {
            // Closes as a layout-only result when no substitution was made. Substitutions already
            // made on the pitch stay recorded, so the caller logs them as Confirm would.
            PositionsOnly = Substitutions.Count == 0;
            DialogResult = true;
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the dialog open when nothing has been substituted.
            if (Substitutions.Count == 0)
            {
                // No substitutions made — nothing to confirm
                return;
            }
            PositionsOnly = false;
            DialogResult = true;
        }
        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e) => Close();
    }
}
