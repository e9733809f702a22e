/*
 * Main window code-behind for the match, training, tests, stats and season tabs, with the shared
 * roster and lineup state they work on. The constructor builds the folder paths and calls
 * InitializeStorage, then loads players and sorts the roster by jersey number. It also wires the
 * formation and tab selection handlers and reads the match settings. Pitch drawing waits for the
 * canvas to load, and the other tabs are set up once the window loads. The custom title bar
 * handles dragging, maximizing and closing. Changing the player count resets the starting lineup
 * and position assignments and rebuilds the formation choices for that side size.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using ClosedXML.Excel;
using Microsoft.Win32;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        // --- ΔΙΑΔΡΟΜΕΣ ---
        private string dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "board4Football");
        /// <summary>
        /// Both are set in the constructor as subfolders of dataPath, before InitializeStorage is
        /// called.
        /// </summary>
        private string playersPath;
        private string settingsPath;

        // --- ΑΝΤΙΚΕΙΜΕΝΑ ---
        public ObservableCollection<Player> Players { get; set; } = new ObservableCollection<Player>();
        /// <summary>
        /// PlayerCount_Changed moves every StartingLineup player back into AvailableForMatch, so
        /// these two lists exchange players when the side size changes.
        /// </summary>
        public ObservableCollection<Player> AvailableForMatch { get; set; } = new ObservableCollection<Player>();
        public ObservableCollection<Player> StartingLineup { get; set; } = new ObservableCollection<Player>();
        public ObservableCollection<Player> BenchPlayers { get; set; } = new ObservableCollection<Player>();

        // --- ΡΥΘΜΙΣΕΙΣ ΑΓΩΝΑ ---
        private bool _isMultiSubs = false;
        private const string SETTINGS_FILE = "match_settings.json";
        /// <summary>
        /// Side size from 6 to 11; it chooses the formation list through GetFormationNames and is
        /// set from the rdo6 to rdo11 radio buttons.
        /// </summary>
        private int _maxStartingPlayers = 11;

        // ── Tactics Board state ────────────────────────────────────
        private Dictionary<string, Player> _positionAssignments = new Dictionary<string, Player>();
        private List<FormationSlot> _currentSlots = new List<FormationSlot>();
        private System.Windows.FrameworkElement? _prepDragElement;
        private System.Windows.Point _prepDragOffset;
        private Player? _prepDragPlayer;
        private List<MatchPlayerVM> _matchPlayerVMs = new List<MatchPlayerVM>();
        private int _matchStep = 1;
        private Player? _listDragCandidate;
        private System.Windows.Point _listDragStartPos;
        private ObservableCollection<PlayerExpectedViewModel> _expectedPlayers = new ObservableCollection<PlayerExpectedViewModel>();
        private ObservableCollection<PlayerAttendanceViewModel> _attendancePlayers = new ObservableCollection<PlayerAttendanceViewModel>();
        private ObservableCollection<InjuryViewModel> _injuries = new ObservableCollection<InjuryViewModel>();

        // --- ΑΣΚΗΣΕΙΣ ---
        private ObservableCollection<ExerciseViewModel> _warmUpExercises = new ObservableCollection<ExerciseViewModel>();
        private ObservableCollection<ExerciseViewModel> _prepExercises = new ObservableCollection<ExerciseViewModel>();
        private ObservableCollection<ExerciseViewModel> _mainExercises = new ObservableCollection<ExerciseViewModel>();
        private ObservableCollection<ExerciseViewModel> _coolExercises = new ObservableCollection<ExerciseViewModel>();

        // --- ΔΟΚΙΜΕΣ & ΣΤΑΤΙΣΤΙΚΑ ---
        private List<PlayerTestRecord> _allTestRecords = new List<PlayerTestRecord>();
        private PlayerTestRecord? _currentTestRecord = null;
        private List<AnthroRecord> _anthroRecords = new List<AnthroRecord>();
        private string _currentStatCategory = "Matches";

        // Zone pitch grid: 4 cols × 5 rows
        private const int ShotMapCols = 4;
        private const int ShotMapRows = 5;

        // Sort state per panel
        private string _scorerSort = "Default";
        private string _discSort = "Default";
        private List<ScorerStatRow> _cachedScorerRows = new List<ScorerStatRow>();
        private List<CardStatRow> _cachedCardRows = new List<CardStatRow>();

        private bool _infoTabPushed;
        private Season? _currentSeason;

        /// <summary>
        /// The order of steps matters: the paths must exist before InitializeStorage, and Players
        /// must be loaded before its default view is sorted and bound.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Every named control is created here, before anything below reads those fields.
            CreateLayoutElements();

            // Αρχικοποίηση διαδρομών
            playersPath = System.IO.Path.Combine(dataPath, "Players");
            settingsPath = System.IO.Path.Combine(dataPath, "Settings");

            InitializeStorage();

            // 1. Φόρτωση Παικτών (πρώτα)
            LoadPlayers();

            // 2. Ταξινόμηση βάσει Νούμερου
            ICollectionView view = CollectionViewSource.GetDefaultView(Players);
            // Clearing first makes JerseyNumber the only sort key. The default view is shared by
            // every binding to Players that has no view of its own, so those bindings see the same
            // order.
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription("JerseyNumber", ListSortDirection.Ascending));

            // 3. Σύνδεση ListBox με την ταξινομημένη προβολή
            lstPlayers.ItemsSource = view;
            cmbMatchFormation.SelectionChanged += CmbMatchFormation_SelectionChanged;
            MainTabControl.SelectionChanged += MainTabControl_SelectionChanged;

            // 4. Φόρτωση Ρυθμίσεων ΑΜΕΣΩΣ (ώστε να ξέρουμε το _maxStartingPlayers)
            lstStartingLineup.ItemsSource = StartingLineup;
            LoadMatchSettings();

            // 5. Draw tactics pitch once layout measures
            PrepPitchCanvas.Loaded += (s, e) => DrawPrepPitch();

            // 6. Init training tab
            InitTrainingTab();

            // 7. Init remaining tabs and select match tab on startup
            Loaded += (s, e) =>
            {
                InitTestsTab();
                InitStatsTab();
                InitSeasonTab();
                // Index 1 is the second tab. If the index changes, MainTabControl_SelectionChanged
                // runs, because it was attached earlier in the constructor.
                MainTabControl.SelectedIndex = 1;
            };
        }

        // --- Events for Tool-Like UI ---
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles maximize, and a single press starts a window drag.
            if (e.ClickCount == 2)
            {
                ToggleMaximize();
            }
            else
            {
                if (WindowState == WindowState.Maximized)
                {
                    // If maximized, clicking and dragging should restore the window first
                    WindowState = WindowState.Normal;
                    var mouseDownPos = e.GetPosition(this);
                    // Puts the window's horizontal centre under the cursor and its top at the
                    // screen edge, so the drag starts with the window under the pointer; e.g.
                    // cursor X 800 and ActualWidth 1000 give Left 300.
                    this.Left = mouseDownPos.X - (this.ActualWidth / 2);
                    this.Top = 0;
                }
                // DragMove needs the left button held down, which this MouseLeftButtonDown handler
                // provides. It returns when the button is released.
                this.DragMove();
            }
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e) => this.WindowState = WindowState.Minimized;

        private void BtnMaximize_Click(object sender, RoutedEventArgs e) => ToggleMaximize();

        /// <summary>
        /// Ends the whole application, not just this window.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e) => Application.Current.Shutdown();

        private void ToggleMaximize()
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                // The glyph shows what the next click will do: maximize here, restore in the other
                // branch.
                btnMaximize.Content = "□"; // Box character for maximize
            }
            else
            {
                WindowState = WindowState.Maximized;
                btnMaximize.Content = "❐"; // Overlap character for restore
            }
        }

        private List<string> GetFormationNames()
        {
            return GetFormationsForCount(_maxStartingPlayers);
        }

        /// <summary>
        /// Public, and returns a new list on each call. Any count other than 6 to 10, including 11,
        /// falls through to the full-side list. Full-side names count the goalkeeper (1+4+3+3 =
        /// 11), while small-sided names list outfield lines only (2-2-1 = 5 outfield plus keeper =
        /// 6).
        /// </summary>
        public List<string> GetFormationsForCount(int count)
        {
            switch (count)
            {
                case 6:
                    return new List<string> {
                        "6v6: 2-2-1", "6v6: 3-1-1", "6v6: 1-3-1", "6v6: 2-1-2"
                    };
                case 7:
                    return new List<string> {
                        "7v7: 3-2-1", "7v7: 2-3-1", "7v7: 2-2-2", "7v7: 1-3-2", "7v7: 3-1-2"
                    };
                case 8:
                    return new List<string> {
                        "8v8: 3-3-1", "8v8: 2-3-2", "8v8: 3-2-2", "8v8: 2-4-1"
                    };
                case 9:
                    return new List<string> {
                        "9v9: 3-3-2", "9v9: 4-2-2", "9v9: 3-4-1", "9v9: 2-4-2"
                    };
                case 10:
                    return new List<string> {
                        "10v10: 4-3-2", "10v10: 3-4-2", "10v10: 4-4-1", "10v10: 3-3-3"
                    };
                case 11:
                default:
                    return new List<string> {
                        "1-4-3-3",
                        "1-4-4-2",
                        "1-4-2-3-1",
                        "1-3-5-2",
                        "1-3-4-3",
                        "1-5-3-2",
                        "1-4-1-4-1",
                        "1-4-5-1"
                    };
            }
        }

        private void PlayerCount_Changed(object sender, RoutedEventArgs e)
        {
            // Stays 11 if no radio button is checked.
            int count = 11;
            if (rdo6.IsChecked == true) count = 6;
            else if (rdo7.IsChecked == true) count = 7;
            else if (rdo8.IsChecked == true) count = 8;
            else if (rdo9.IsChecked == true) count = 9;
            else if (rdo10.IsChecked == true) count = 10;
            else if (rdo11.IsChecked == true) count = 11;

            _maxStartingPlayers = count;
            // SaveMatchSettings is called with the new count before the lineup is reset.
            SaveMatchSettings();

            // Clear selected players and move them back to available
            foreach (var p in StartingLineup.ToList())
            {
                AvailableForMatch.Add(p);
            }
            StartingLineup.Clear();
            _positionAssignments.Clear();

            // Update formation list
            cmbMatchFormation.SelectionChanged -= CmbMatchFormation_SelectionChanged;
            cmbMatchFormation.ItemsSource = GetFormationsForCount(count);
            cmbMatchFormation.SelectedIndex = 0;
            cmbMatchFormation.SelectionChanged += CmbMatchFormation_SelectionChanged;

            // Runs only after the lineup is empty and the first formation for the new count is
            // selected, so counts and pitch match the reset state.
            UpdateCounts();
            DrawPrepPitch();
        }
    }
}
