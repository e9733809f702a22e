/*
 * Declares a field for each control that the window's code must reach later, grouped by tab: title
 * bar, season, players, training, match, tests, statistics and about. CreateLayoutElements creates
 * every control with new and then subscribes its events to handlers of this class. This links each
 * user action to the rest of the window's logic. Several controls share one handler, which
 * receives the control that raised the event as its sender. Every field stays null until
 * CreateLayoutElements has run, so it must run before any code reads these fields or expects their
 * events. It then arranges the controls into the title bar and the tabs, with the captions, Tags,
 * items and row templates the handlers rely on; the small helpers below build those pieces.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        // Title bar
        private Button btnInfoTab;
        private Border infoTabBorder;
        /// <summary>
        /// btnMaximize is a field, but the minimize and close buttons are locals inside
        /// CreateLayoutElements. It is therefore the only window-control button that other members
        /// can reach after construction.
        /// </summary>
        private Button btnMaximize;
        private TabControl MainTabControl;

        // Season
        private Border bdSeasonStatus;
        private TextBlock txtSeasonStatus;
        private TextBox txtSeasonTeamName;
        private TextBox txtSeasonName;
        private DatePicker dpSeasonStart;
        private DatePicker dpSeasonEnd;
        /// <summary>
        /// The five target boxes are plain TextBoxes, so the season goals arrive as strings. Code
        /// that reads them must parse them and handle blank or non-numeric input.
        /// </summary>
        private TextBox txtTargetMatches;
        private TextBox txtTargetPoints;
        private TextBox txtTargetGoalsFor;
        private TextBox txtTargetGoalsAgainst;
        private TextBox txtTargetCleanSheets;
        private Button btnSaveSeason;
        private Button btnStartSeason;
        private Button btnFinishSeason;
        private Button btnNewSeason;
        /// <summary>
        /// Each tracked goal uses three controls in this order: a text block for the figures, a
        /// ProgressBar and a text block for the percentage. Points, goals for, goals against and
        /// clean sheets all repeat this triple, so a new goal needs three fields and three
        /// constructions.
        /// </summary>
        private TextBlock txtProgressPoints;
        /// <summary>
        /// Minimum and Maximum are not set here, so each bar keeps the ProgressBar default range of
        /// 0 to 100. A percentage can go straight into Value, for example 30 of 60 points gives 50.
        /// RangeBase coerces anything above 100 down to 100.
        /// </summary>
        private ProgressBar pbPoints;
        private TextBlock txtProgressPointsPct;
        private TextBlock txtProgressGoalsFor;
        private ProgressBar pbGoalsFor;
        private TextBlock txtProgressGoalsForPct;
        private TextBlock txtProgressGoalsAgainst;
        private ProgressBar pbGoalsAgainst;
        private TextBlock txtProgressGoalsAgainstPct;
        private TextBlock txtProgressCS;
        private ProgressBar pbCS;
        private TextBlock txtProgressCSPct;
        private ListView lstPlayerTargets;

        // Players
        private TextBox txtSearchPlayer;
        private ListBox lstPlayers;
        private Button btnAddPlayer;
        /// <summary>
        /// The detail fields below are TextBlocks, not TextBoxes, so the detail view only shows
        /// data and the user cannot type into it.
        /// </summary>
        private Border brdPlayerDetails;
        private TextBlock txtDetFullName;
        private TextBlock txtDetNickname;
        private TextBlock txtDetNumber;
        private TextBlock txtDetPosition;
        private TextBlock txtDetStatus;
        private TextBlock txtDetFoot;
        private TextBlock txtDetAge;
        private TextBlock txtDetHeight;
        private TextBlock txtDetWeight;
        private TextBlock txtDetPhysDate;
        private TextBlock txtDetPhone;
        private TextBlock txtDetEmail;
        private TextBlock txtDetParent;
        private Button btnEditPlayer;
        private Button btnDeletePlayer;

        // Training
        private TextBox txtTrainingDate;
        /// <summary>
        /// The training date above is a TextBox, not a DatePicker like the season dates. The date
        /// and this duration therefore reach code as raw strings that must be parsed.
        /// </summary>
        private TextBox txtTrainingDuration;
        private ComboBox cmbTrainingType;
        private TextBox txtTrainingLocation;
        private Button btnSelectAll;
        private Button btnSelectNone;
        /// <summary>
        /// lstExpectedPlayers is the list that btnSelectAll and btnSelectNone act on. Its selection
        /// is changed only through those handlers and direct clicks, because no selection event is
        /// subscribed for it.
        /// </summary>
        private ListBox lstExpectedPlayers;
        private Button btnNewTraining;
        private Button btnLoadSession;
        private Button btnExportPDF;
        private Button btnPostTraining;
        /// <summary>
        /// The session plan has four phases, each with the same three controls: a duration box, a
        /// description box and an ItemsControl for its exercises. ItemsControl has no selection, so
        /// these exercise lists only hold and show items.
        /// </summary>
        private TextBox txtWarmUpDuration;
        private TextBox txtWarmUpDesc;
        private ItemsControl lstWarmUpExercises;
        private TextBox txtPrepDuration;
        private TextBox txtPrepDesc;
        private ItemsControl lstPrepExercises;
        private TextBox txtMainDuration;
        private TextBox txtMainDesc;
        private ItemsControl lstMainExercises;
        private TextBox txtCoolDuration;
        private TextBox txtCoolDesc;
        private ItemsControl lstCoolExercises;
        private Button btnGoToMatch;

        // Match
        private Grid panelResetExport;
        private Button btnResetLineup;
        private Button btnExportLineupPdf;
        private Button btnLoadMatchPlayers;
        private TextBox txtMatchOpponent;
        private RadioButton rdo6;
        private RadioButton rdo7;
        private RadioButton rdo8;
        private RadioButton rdo9;
        private RadioButton rdo10;
        private RadioButton rdo11;
        internal ComboBox cmbMatchFormation;
        private RadioButton rdoStandardSubs;
        private RadioButton rdoMultiSubs;
        private ComboBox cmbMatchType;
        private TextBox txtCustomEvent1;
        private TextBox txtCustomEvent2;
        private TextBox txtCustomEvent3;
        private TextBox txtCustomEvent4;
        private TextBox txtCoachEmail;
        /// <summary>
        /// Three badge and label pairs, declared in the same order as the three step buttons that
        /// follow.
        /// </summary>
        private Border stepBadge1;
        private TextBlock stepLabel1;
        private Border stepBadge2;
        private TextBlock stepLabel2;
        private Border stepBadge3;
        private TextBlock stepLabel3;
        private Button btnStepAbsent;
        private Button btnStepBench;
        private Button btnStepAssign;
        private TextBlock txtStepHint;
        private ListBox lstMatchPlayers;
        /// <summary>
        /// A Canvas places its children at absolute coordinates and does not rearrange them when
        /// resized. The SizeChanged subscription in CreateLayoutElements is the point where the
        /// pitch content can follow the new size.
        /// </summary>
        private Canvas PrepPitchCanvas;
        private TextBlock lblLineupCount;
        private TextBlock lblBenchCount;
        /// <summary>
        /// The bench and absent strips are ItemsControls, so, like the exercise lists, they show
        /// players without offering a selection.
        /// </summary>
        private ItemsControl lstBenchStrip;
        private TextBlock lblBenchNames;
        private TextBlock lblAbsentCount;
        private ItemsControl lstAbsentStrip;
        private ListBox lstStartingLineup;

        // Tests
        private ComboBox cmbTestPlayer;
        private ComboBox cmbTestType;
        private TextBox txtTestCustomName;
        private TextBox txtTestUnit;
        /// <summary>
        /// IsChecked on a CheckBox is a nullable bool, so code must treat null as a separate state
        /// and compare with true rather than cast it.
        /// </summary>
        private CheckBox chkLowerIsBetter;
        /// <summary>
        /// SelectedDate on a DatePicker is null until a date is picked, so reading code must handle
        /// that case before it records a result.
        /// </summary>
        private DatePicker dpTestDate;
        private TextBox txtTestValue;
        private TextBox txtTestNotes;
        private Button btnAddTestResult;
        private ListBox lstPlayerTests;
        private TextBlock txtTestHeader;
        private TextBlock txtTestSubHeader;
        private TextBlock txtTestBest;
        private TextBlock txtTestLatest;
        private TextBlock txtTestTrend;
        /// <summary>
        /// canvasTestChart is drawn in absolute coordinates like the pitch canvas, so its content
        /// depends on the size it has at drawing time.
        /// </summary>
        private Canvas canvasTestChart;
        private ListView lstTestHistory;
        private TextBox txtAnthroHeight;
        private TextBox txtAnthroWeight;
        private TextBox txtAnthroNotes;
        private ListView lstAnthroHistory;

        // Statistics
        private TextBlock txtStatsTeamName;
        /// <summary>
        /// The three category buttons map to the three stat panels declared below:
        /// panelStatMatches, panelStatTraining and panelStatTests.
        /// </summary>
        private Button btnStatMatches;
        private Button btnStatTraining;
        private Button btnStatTests;
        private ComboBox cmbStatSeason;
        private ComboBox cmbStatPlayer;
        private Grid panelStatMatches;
        private TextBlock txtStatMatchesPlayed;
        private TextBlock txtStatWins;
        private TextBlock txtStatDraws;
        private TextBlock txtStatLosses;
        private TextBlock txtStatGoalsFor;
        private TextBlock txtStatGoalsAgainst;
        private TextBlock txtStatGoalDiff;
        private TextBlock txtStatCleanSheets;
        private TextBlock txtStatLeague;
        private TextBlock txtStatCup;
        private TextBlock txtStatFriendly;
        private Button btnSortGoals;
        private Button btnSortAssists;
        private Button btnSortKeyPasses;
        private ListView lstStatTopScorers;
        private Button btnSortDiscDefault;
        private Button btnSortDiscYellow;
        private Button btnSortDiscRed;
        private ListView lstStatCards;
        private Border panelShotMap;
        /// <summary>
        /// The four zone canvases share one SizeChanged handler, and each raises it on its own. A
        /// window resize that changes all four sizes gives four separate calls, each with a
        /// different sender.
        /// </summary>
        private Canvas zonePitchGoals;
        private Canvas zonePitchChances;
        private Canvas zonePitchAssists;
        private Canvas zonePitchKeyPasses;
        private ListView lstStatMatchLog;
        private Grid panelStatTraining;
        private TextBlock txtStatSessions;
        private TextBlock txtStatAvgAttend;
        private TextBlock txtStatAvgRating;
        private ListView lstStatAttendance;
        private ListView lstStatSessionLog;
        private Grid panelStatTests;
        private ComboBox cmbStatTestType;
        private TextBlock txtStatTestLeaderHeader;
        private ListView lstStatTestLeader;

        // About
        private TextBlock txtAboutVersion;
        private Button btnReportBug;
        private Button btnSuggestions;
        private Button btnProducts;

        /// <summary>
        /// Each control is assigned to its field or local before its event is subscribed.
        /// Subscribing through a field that is still null would throw a NullReferenceException. A
        /// second call would create new controls and repoint the fields, and the earlier controls
        /// would keep their own subscriptions.
        /// </summary>
        private void CreateLayoutElements()
        {
            // Title bar
            var titleBar = new Border();
            // titleBar, btnMinimize and btnClose are locals. After this method returns, handlers
            // can reach them only through their sender argument.
            titleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            btnInfoTab = new Button();
            btnInfoTab.Click += BtnInfoTab_Click;
            infoTabBorder = new Border();
            var btnMinimize = new Button();
            btnMinimize.Click += BtnMinimize_Click;
            btnMaximize = new Button();
            btnMaximize.Click += BtnMaximize_Click;
            var btnClose = new Button();
            btnClose.Click += BtnClose_Click;
            MainTabControl = new TabControl();

            // Season
            bdSeasonStatus = new Border();
            txtSeasonStatus = new TextBlock();
            txtSeasonTeamName = new TextBox();
            txtSeasonName = new TextBox();
            dpSeasonStart = new DatePicker();
            dpSeasonEnd = new DatePicker();
            txtTargetMatches = new TextBox();
            txtTargetPoints = new TextBox();
            txtTargetGoalsFor = new TextBox();
            txtTargetGoalsAgainst = new TextBox();
            txtTargetCleanSheets = new TextBox();
            btnSaveSeason = new Button();
            btnSaveSeason.Click += btnSaveSeason_Click;
            btnStartSeason = new Button();
            btnStartSeason.Click += btnStartSeason_Click;
            btnFinishSeason = new Button();
            btnFinishSeason.Click += btnFinishSeason_Click;
            btnNewSeason = new Button();
            btnNewSeason.Click += btnNewSeason_Click;
            txtProgressPoints = new TextBlock();
            pbPoints = new ProgressBar();
            txtProgressPointsPct = new TextBlock();
            txtProgressGoalsFor = new TextBlock();
            pbGoalsFor = new ProgressBar();
            txtProgressGoalsForPct = new TextBlock();
            txtProgressGoalsAgainst = new TextBlock();
            pbGoalsAgainst = new ProgressBar();
            txtProgressGoalsAgainstPct = new TextBlock();
            txtProgressCS = new TextBlock();
            pbCS = new ProgressBar();
            txtProgressCSPct = new TextBlock();
            lstPlayerTargets = new ListView();
            // MouseDoubleClick on a ListView fires for a double click anywhere in the control,
            // including empty space below the rows. The handler may therefore find no item under
            // the cursor.
            lstPlayerTargets.MouseDoubleClick += LstPlayerTargets_MouseDoubleClick;

            // Players
            txtSearchPlayer = new TextBox();
            // TextChanged fires on every edit, whether typed or set in code. Typing a five-letter
            // name runs the handler five times, and clearing the box runs it again.
            txtSearchPlayer.TextChanged += txtSearchPlayer_TextChanged;
            lstPlayers = new ListBox();
            // On a double click, the first click already selects the row. SelectionChanged has
            // therefore run before MouseDoubleClick fires, and the handler can rely on the
            // selection being current.
            lstPlayers.SelectionChanged += lstPlayers_SelectionChanged;
            lstPlayers.MouseDoubleClick += lstPlayers_MouseDoubleClick;
            btnAddPlayer = new Button();
            btnAddPlayer.Click += btnAddPlayer_Click;
            brdPlayerDetails = new Border();
            txtDetFullName = new TextBlock();
            txtDetNickname = new TextBlock();
            txtDetNumber = new TextBlock();
            txtDetPosition = new TextBlock();
            txtDetStatus = new TextBlock();
            txtDetFoot = new TextBlock();
            txtDetAge = new TextBlock();
            txtDetHeight = new TextBlock();
            txtDetWeight = new TextBlock();
            txtDetPhysDate = new TextBlock();
            txtDetPhone = new TextBlock();
            txtDetEmail = new TextBlock();
            txtDetParent = new TextBlock();
            btnEditPlayer = new Button();
            btnEditPlayer.Click += btnEditPlayer_Click;
            btnDeletePlayer = new Button();
            btnDeletePlayer.Click += btnDeletePlayer_Click;

            // Training
            txtTrainingDate = new TextBox();
            txtTrainingDuration = new TextBox();
            cmbTrainingType = new ComboBox();
            txtTrainingLocation = new TextBox();
            btnSelectAll = new Button();
            btnSelectAll.Click += btnSelectAll_Click;
            btnSelectNone = new Button();
            btnSelectNone.Click += btnSelectNone_Click;
            lstExpectedPlayers = new ListBox();
            btnNewTraining = new Button();
            btnNewTraining.Click += btnNewTraining_Click;
            btnLoadSession = new Button();
            btnLoadSession.Click += btnLoadSession_Click;
            btnExportPDF = new Button();
            btnExportPDF.Click += btnExportPDF_Click;
            btnPostTraining = new Button();
            btnPostTraining.Click += btnPostTraining_Click;

            txtWarmUpDuration = new TextBox();
            var btnAddWarmUpExercise = new Button();
            // All four phases share btnAddExercise_Click, and all four library buttons share
            // btnLoadFromLibrary_Click. These buttons are locals with no other distinguishing data
            // set here, so only the sender differs between the four calls.
            btnAddWarmUpExercise.Click += btnAddExercise_Click;
            var btnLoadWarmUpFromLibrary = new Button();
            btnLoadWarmUpFromLibrary.Click += btnLoadFromLibrary_Click;
            txtWarmUpDesc = new TextBox();
            lstWarmUpExercises = new ItemsControl();

            txtPrepDuration = new TextBox();
            var btnAddPrepExercise = new Button();
            btnAddPrepExercise.Click += btnAddExercise_Click;
            var btnLoadPrepFromLibrary = new Button();
            btnLoadPrepFromLibrary.Click += btnLoadFromLibrary_Click;
            txtPrepDesc = new TextBox();
            lstPrepExercises = new ItemsControl();

            txtMainDuration = new TextBox();
            var btnAddMainExercise = new Button();
            btnAddMainExercise.Click += btnAddExercise_Click;
            var btnLoadMainFromLibrary = new Button();
            btnLoadMainFromLibrary.Click += btnLoadFromLibrary_Click;
            txtMainDesc = new TextBox();
            lstMainExercises = new ItemsControl();

            txtCoolDuration = new TextBox();
            var btnAddCoolExercise = new Button();
            btnAddCoolExercise.Click += btnAddExercise_Click;
            var btnLoadCoolFromLibrary = new Button();
            btnLoadCoolFromLibrary.Click += btnLoadFromLibrary_Click;
            txtCoolDesc = new TextBox();
            lstCoolExercises = new ItemsControl();

            btnGoToMatch = new Button();
            btnGoToMatch.Click += btnGoToMatch_Click;

            // Match
            panelResetExport = new Grid();
            btnResetLineup = new Button();
            // Reset and export each have their own handler, unlike the shared handlers used for
            // the phase buttons.
            btnResetLineup.Click += BtnResetLineup_Click;
            btnExportLineupPdf = new Button();
            btnExportLineupPdf.Click += BtnExportLineupPdf_Click;
            btnLoadMatchPlayers = new Button();
            btnLoadMatchPlayers.Click += btnLoadMatchPlayers_Click;
            txtMatchOpponent = new TextBox();
            rdo6 = new RadioButton();
            // All six buttons from rdo6 to rdo11 raise PlayerCount_Changed. Checked fires only for
            // the button that becomes checked, never for the one losing its check. Switching from
            // rdo7 to rdo9 gives a single call with rdo9 as sender. Setting IsChecked to true in
            // code raises it as well.
            rdo6.Checked += PlayerCount_Changed;
            rdo7 = new RadioButton();
            rdo7.Checked += PlayerCount_Changed;
            rdo8 = new RadioButton();
            rdo8.Checked += PlayerCount_Changed;
            rdo9 = new RadioButton();
            rdo9.Checked += PlayerCount_Changed;
            rdo10 = new RadioButton();
            rdo10.Checked += PlayerCount_Changed;
            rdo11 = new RadioButton();
            rdo11.Checked += PlayerCount_Changed;
            cmbMatchFormation = new ComboBox();
            rdoStandardSubs = new RadioButton();
            // Works like the player-count buttons: switching between the two substitution modes
            // gives one SubType_Changed call, from the newly checked button.
            rdoStandardSubs.Checked += SubType_Changed;
            rdoMultiSubs = new RadioButton();
            rdoMultiSubs.Checked += SubType_Changed;
            cmbMatchType = new ComboBox();
            txtCustomEvent1 = new TextBox();
            // LostFocus runs when keyboard focus leaves the box, not on each keystroke. The shared
            // handler sees the finished text once per edit, while the player search box reacts to
            // every character. The coach email box below follows the same rule with its own
            // handler.
            txtCustomEvent1.LostFocus += TxtCustomEvent_LostFocus;
            txtCustomEvent2 = new TextBox();
            txtCustomEvent2.LostFocus += TxtCustomEvent_LostFocus;
            txtCustomEvent3 = new TextBox();
            txtCustomEvent3.LostFocus += TxtCustomEvent_LostFocus;
            txtCustomEvent4 = new TextBox();
            txtCustomEvent4.LostFocus += TxtCustomEvent_LostFocus;
            txtCoachEmail = new TextBox();
            txtCoachEmail.LostFocus += TxtCoachEmail_LostFocus;
            stepBadge1 = new Border();
            stepLabel1 = new TextBlock();
            stepBadge2 = new Border();
            stepLabel2 = new TextBlock();
            stepBadge3 = new Border();
            stepLabel3 = new TextBlock();
            btnStepAbsent = new Button();
            // Each step button has its own handler, so no sender check is needed to tell the three
            // steps apart.
            btnStepAbsent.Click += BtnStepAbsent_Click;
            btnStepBench = new Button();
            btnStepBench.Click += BtnStepBench_Click;
            btnStepAssign = new Button();
            btnStepAssign.Click += BtnStepAssign_Click;
            txtStepHint = new TextBlock();
            lstMatchPlayers = new ListBox();
            // This uses the mouse-up event rather than SelectionChanged. It is tied to mouse
            // clicks, so selection changes made with the keyboard or from code do not reach this
            // handler.
            lstMatchPlayers.MouseLeftButtonUp += LstMatchPlayers_Click;
            PrepPitchCanvas = new Canvas();
            // SizeChanged fires after layout whenever ActualWidth or ActualHeight changes,
            // including the first layout from zero to the real size. DragOver and Drop belong to
            // WPF drag-and-drop started through DoDragDrop, a separate path from the plain
            // MouseMove and MouseLeftButtonUp events also subscribed here.
            PrepPitchCanvas.SizeChanged += PrepPitchCanvas_SizeChanged;
            PrepPitchCanvas.MouseMove += PrepPitchCanvas_MouseMove;
            PrepPitchCanvas.MouseLeftButtonUp += PrepPitchCanvas_MouseLeftButtonUp;
            PrepPitchCanvas.Drop += PrepPitchCanvas_Drop;
            PrepPitchCanvas.DragOver += PrepPitchCanvas_DragOver;
            lblLineupCount = new TextBlock();
            lblBenchCount = new TextBlock();
            lstBenchStrip = new ItemsControl();
            lblBenchNames = new TextBlock();
            lblAbsentCount = new TextBlock();
            lstAbsentStrip = new ItemsControl();
            lstStartingLineup = new ListBox();

            // Tests
            cmbTestPlayer = new ComboBox();
            // SelectionChanged also fires when the items are replaced and the selection is
            // cleared. These handlers can therefore receive a null SelectedItem and a
            // SelectedIndex of -1.
            cmbTestPlayer.SelectionChanged += cmbTestPlayer_SelectionChanged;
            cmbTestType = new ComboBox();
            cmbTestType.SelectionChanged += cmbTestType_SelectionChanged;
            txtTestCustomName = new TextBox();
            txtTestUnit = new TextBox();
            chkLowerIsBetter = new CheckBox();
            dpTestDate = new DatePicker();
            txtTestValue = new TextBox();
            txtTestNotes = new TextBox();
            btnAddTestResult = new Button();
            btnAddTestResult.Click += btnAddTestResult_Click;
            lstPlayerTests = new ListBox();
            // Like the combo boxes, this list raises SelectionChanged with no selection when its
            // items are replaced or cleared.
            lstPlayerTests.SelectionChanged += lstPlayerTests_SelectionChanged;
            txtTestHeader = new TextBlock();
            txtTestSubHeader = new TextBlock();
            txtTestBest = new TextBlock();
            txtTestLatest = new TextBlock();
            txtTestTrend = new TextBlock();
            canvasTestChart = new Canvas();
            // Fires on the first layout and on every resize, so the chart can be drawn again for
            // each new width and height.
            canvasTestChart.SizeChanged += canvasTestChart_SizeChanged;
            lstTestHistory = new ListView();
            txtAnthroHeight = new TextBox();
            txtAnthroWeight = new TextBox();
            txtAnthroNotes = new TextBox();
            lstAnthroHistory = new ListView();
            var btnSaveAnthro = new Button();
            // btnSaveAnthro is a local, so the height, weight and notes boxes are read only inside
            // its handler, never through this button later.
            btnSaveAnthro.Click += btnSaveAnthro_Click;

            // Statistics
            txtStatsTeamName = new TextBlock();
            btnStatMatches = new Button();
            // The three category buttons share btnStatCategory_Click. The sender is the only thing
            // that tells matches, training and tests apart in that handler.
            btnStatMatches.Click += btnStatCategory_Click;
            btnStatTraining = new Button();
            btnStatTraining.Click += btnStatCategory_Click;
            btnStatTests = new Button();
            btnStatTests.Click += btnStatCategory_Click;
            cmbStatSeason = new ComboBox();
            // Season and player filters each raise their own handler. A change in either combo box
            // triggers only that handler, so the two filters are handled separately.
            cmbStatSeason.SelectionChanged += CmbStatSeason_SelectionChanged;
            cmbStatPlayer = new ComboBox();
            cmbStatPlayer.SelectionChanged += cmbStatPlayer_SelectionChanged;
            var btnExportExcel = new Button();
            btnExportExcel.Click += BtnExportExcel_Click;
            panelStatMatches = new Grid();
            txtStatMatchesPlayed = new TextBlock();
            txtStatWins = new TextBlock();
            txtStatDraws = new TextBlock();
            txtStatLosses = new TextBlock();
            txtStatGoalsFor = new TextBlock();
            txtStatGoalsAgainst = new TextBlock();
            txtStatGoalDiff = new TextBlock();
            txtStatCleanSheets = new TextBlock();
            txtStatLeague = new TextBlock();
            txtStatCup = new TextBlock();
            txtStatFriendly = new TextBlock();
            btnSortGoals = new Button();
            // The three scorer sort buttons share BtnSortScorers_Click, and the three discipline
            // sort buttons below share BtnSortDisc_Click. In both cases the sender decides the
            // sort.
            btnSortGoals.Click += BtnSortScorers_Click;
            btnSortAssists = new Button();
            btnSortAssists.Click += BtnSortScorers_Click;
            btnSortKeyPasses = new Button();
            btnSortKeyPasses.Click += BtnSortScorers_Click;
            lstStatTopScorers = new ListView();
            btnSortDiscDefault = new Button();
            btnSortDiscDefault.Click += BtnSortDisc_Click;
            btnSortDiscYellow = new Button();
            btnSortDiscYellow.Click += BtnSortDisc_Click;
            btnSortDiscRed = new Button();
            btnSortDiscRed.Click += BtnSortDisc_Click;
            lstStatCards = new ListView();
            panelShotMap = new Border();
            zonePitchGoals = new Canvas();
            zonePitchGoals.SizeChanged += ZonePitch_SizeChanged;
            zonePitchChances = new Canvas();
            zonePitchChances.SizeChanged += ZonePitch_SizeChanged;
            zonePitchAssists = new Canvas();
            zonePitchAssists.SizeChanged += ZonePitch_SizeChanged;
            zonePitchKeyPasses = new Canvas();
            zonePitchKeyPasses.SizeChanged += ZonePitch_SizeChanged;
            var btnExportMatchLog = new Button();
            // btnExportMatchLog and btnExportExcel are locals, so only their handlers refer to
            // them after this method.
            btnExportMatchLog.Click += BtnExportMatchLog_Click;
            lstStatMatchLog = new ListView();
            // As with the other ListView double clicks, this can fire over empty space, so the
            // selected entry may be null.
            lstStatMatchLog.MouseDoubleClick += LstStatMatchLog_MouseDoubleClick;
            panelStatTraining = new Grid();
            txtStatSessions = new TextBlock();
            txtStatAvgAttend = new TextBlock();
            txtStatAvgRating = new TextBlock();
            lstStatAttendance = new ListView();
            lstStatSessionLog = new ListView();
            panelStatTests = new Grid();
            cmbStatTestType = new ComboBox();
            // Raises its handler on every selection change of the test type, including a cleared
            // selection when its items are replaced.
            cmbStatTestType.SelectionChanged += cmbStatTestType_SelectionChanged;
            txtStatTestLeaderHeader = new TextBlock();
            lstStatTestLeader = new ListView();

            // About
            txtAboutVersion = new TextBlock();
            btnReportBug = new Button();
            // The three about buttons share BtnAboutLink_Click. The handler receives the button as
            // sender, and that is the only value that differs between the three calls.
            btnReportBug.Click += BtnAboutLink_Click;
            btnSuggestions = new Button();
            btnSuggestions.Click += BtnAboutLink_Click;
            btnProducts = new Button();
            btnProducts.Click += BtnAboutLink_Click;
            // ── Layout: every control above placed in the window ──────────────
            // Title bar: the drag area, the info button and the window buttons.
            btnInfoTab.Content = "ℹ Info";
            btnInfoTab.Padding = new Thickness(10, 2, 10, 2);
            infoTabBorder.Child = btnInfoTab;
            infoTabBorder.Margin = new Thickness(0, 0, 8, 0);
            btnMinimize.Content = "—";
            btnMaximize.Content = "□";
            btnClose.Content = "✕";
            var titleButtons = Line(infoTabBorder, btnMinimize, btnMaximize, btnClose);
            foreach (var b in new[] { btnMinimize, btnMaximize, btnClose }) b.Width = 36;
            DockPanel.SetDock(titleButtons, Dock.Right);
            var titleDock = new DockPanel();
            titleDock.Children.Add(titleButtons);
            titleDock.Children.Add(new TextBlock { Text = "⚽ Football Board", Foreground = Brushes.White, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) });
            titleBar.Child = titleDock;
            titleBar.Height = 34;
            titleBar.Background = new SolidColorBrush(Color.FromRgb(26, 37, 47));

            // PLAYERS: the roster on the left, the selected player's details on the right.
            txtSearchPlayer.Width = 220;
            lstPlayers.ItemTemplate = RowTemplate(new[] { "JerseyNumber", "DisplayName" });
            var rosterTop = Col(Field("Search", txtSearchPlayer, 220), Btn(btnAddPlayer, "+ Add Player"));
            brdPlayerDetails.Visibility = Visibility.Collapsed;
            brdPlayerDetails.BorderBrush = Brushes.LightGray;
            brdPlayerDetails.BorderThickness = new Thickness(1);
            brdPlayerDetails.Padding = new Thickness(12);
            txtDetFullName.FontSize = 18;
            txtDetFullName.FontWeight = FontWeights.Bold;
            brdPlayerDetails.Child = Col(txtDetFullName, txtDetNickname,
                Figure("Number", txtDetNumber), Figure("Position", txtDetPosition), Figure("Status", txtDetStatus),
                Figure("Strong foot", txtDetFoot), Figure("Age", txtDetAge), Figure("Height", txtDetHeight),
                Figure("Weight", txtDetWeight), Figure("Last physical", txtDetPhysDate), Figure("Phone", txtDetPhone),
                Figure("Email", txtDetEmail), Figure("Parent contact", txtDetParent),
                Line(Btn(btnEditPlayer, "✎ Edit"), Btn(btnDeletePlayer, "🗑 Delete")));
            var playersTab = Columns2(Fill(rosterTop, lstPlayers), new ScrollViewer { Content = brdPlayerDetails, Margin = new Thickness(10, 0, 0, 0) }, 320);

            // MATCH: settings and steps on the left, the formation pitch in the middle, the
            // bench, absent and lineup lists on the right.
            foreach (var (rdo, n) in new[] { (rdo6, 6), (rdo7, 7), (rdo8, 8), (rdo9, 9), (rdo10, 10), (rdo11, 11) })
            {
                rdo.Content = n.ToString();
                rdo.GroupName = "SideSize";
                rdo.Margin = new Thickness(0, 0, 8, 0);
            }
            rdoStandardSubs.Content = "Standard";
            rdoMultiSubs.Content = "Multi";
            rdoStandardSubs.GroupName = rdoMultiSubs.GroupName = "SubMode";
            rdoStandardSubs.Margin = new Thickness(0, 0, 8, 0);
            foreach (var t in new[] { "League", "Cup", "Friendly" }) cmbMatchType.Items.Add(t);
            cmbMatchType.SelectedIndex = 0;
            // MatchSettings' defaults, which LoadMatchSettings replaces from the saved file.
            var defaults = new MatchSettings();
            txtCustomEvent1.Text = defaults.CustomEvent1;
            txtCustomEvent2.Text = defaults.CustomEvent2;
            txtCustomEvent3.Text = defaults.CustomEvent3;
            txtCustomEvent4.Text = defaults.CustomEvent4;
            foreach (var (badge, label, n) in new[] { (stepBadge1, stepLabel1, "1"), (stepBadge2, stepLabel2, "2"), (stepBadge3, stepLabel3, "3") })
            {
                badge.Child = new TextBlock { Text = n, Foreground = Brushes.White, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center };
                badge.Width = badge.Height = 22;
                badge.Background = Brushes.Gray;
                badge.CornerRadius = new CornerRadius(11);
                label.Margin = new Thickness(4, 0, 12, 0);
            }
            stepLabel1.Text = "Absent";
            stepLabel2.Text = "Bench";
            stepLabel3.Text = "Lineup";
            txtStepHint.TextWrapping = TextWrapping.Wrap;
            lstMatchPlayers.ItemTemplate = RowTemplate(new[] { "Icon", "JerseyNumber", "DisplayLabel", "RoleShort" });
            lstMatchPlayers.Height = 260;
            var matchLeft = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = Col(
                    Field("Opponent", txtMatchOpponent), Btn(btnLoadMatchPlayers, "Load Squad"),
                    Caption("Side size"), Line(rdo6, rdo7, rdo8, rdo9, rdo10, rdo11),
                    Field("Formation", cmbMatchFormation), Caption("Substitutions"), Line(rdoStandardSubs, rdoMultiSubs),
                    Field("Match type", cmbMatchType),
                    Caption("Custom events"), Line(Field("Event 1", txtCustomEvent1, 90), Field("Event 2", txtCustomEvent2, 90)),
                    Line(Field("Event 3", txtCustomEvent3, 90), Field("Event 4", txtCustomEvent4, 90)),
                    Field("Coach email", txtCoachEmail, 190),
                    Caption("Steps"), Line(stepBadge1, stepLabel1, stepBadge2, stepLabel2, stepBadge3, stepLabel3),
                    Line(Btn(btnStepAbsent, "1. Absent"), Btn(btnStepBench, "2. Bench"), Btn(btnStepAssign, "3. Lineup")),
                    txtStepHint, Caption("Squad"), lstMatchPlayers)
            };
            // The pitch is green and accepts drops, so its mouse and drop handlers fire.
            PrepPitchCanvas.Background = new SolidColorBrush(Color.FromRgb(27, 115, 60));
            PrepPitchCanvas.AllowDrop = true;
            PrepPitchCanvas.ClipToBounds = true;
            panelResetExport.Visibility = Visibility.Collapsed;
            panelResetExport.ColumnDefinitions.Add(new ColumnDefinition());
            panelResetExport.ColumnDefinitions.Add(new ColumnDefinition());
            Btn(btnResetLineup, "↺ Reset Lineup");
            Btn(btnExportLineupPdf, "🖨 Print Lineup");
            Grid.SetColumn(btnExportLineupPdf, 1);
            panelResetExport.Children.Add(btnResetLineup);
            panelResetExport.Children.Add(btnExportLineupPdf);
            btnGoToMatch.Visibility = Visibility.Collapsed;
            Btn(btnGoToMatch, "▶ GO TO MATCH");
            var pitchTop = Col(Line(lblLineupCount), panelResetExport, btnGoToMatch);
            var matchMiddle = Fill(pitchTop, PrepPitchCanvas);
            matchMiddle.Margin = new Thickness(10, 0, 10, 0);
            foreach (var strip in new[] { lstBenchStrip, lstAbsentStrip })
            {
                strip.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
                strip.ItemTemplate = RowTemplate(new[] { "DisplayLabel" });
            }
            lstStartingLineup.ItemTemplate = RowTemplate(new[] { "JerseyNumber", "DisplayName" });
            var matchRight = Fill(Col(lblBenchCount, lblBenchNames, lstBenchStrip, lblAbsentCount, lstAbsentStrip, Caption("Starting lineup")), lstStartingLineup);
            var matchGrid = Columns2(matchLeft, Columns2(matchMiddle, matchRight, 220), 300, true);

            // TRAINING: the session form, the expected players and the four phases.
            foreach (var t in new[] { "Technical", "Tactical", "Physical", "Match Preparation", "Recovery" })
                cmbTrainingType.Items.Add(new ComboBoxItem { Content = t });
            var btnSaveSession = new Button();
            btnSaveSession.Click += btnSaveSession_Click;
            var btnAddInjury = new Button();
            btnAddInjury.Click += btnAddInjury_Click;
            // The session's recorded injuries, shown beside the buttons that fill them.
            var lstInjuries = new ItemsControl { ItemsSource = _injuries, ItemTemplate = RowTemplate(new[] { "PlayerName", "Description" }) };
            lstExpectedPlayers.ItemTemplate = RowTemplate(new[] { "JerseyNumber", "Nickname" }, "IsExpected");
            var trainingTop = Col(
                Line(Field("Date", txtTrainingDate, 100), Field("Duration (min)", txtTrainingDuration, 90),
                    Field("Type", cmbTrainingType, 150), Field("Location", txtTrainingLocation, 160)),
                Line(Btn(btnNewTraining, "New Session"), Btn(btnSaveSession, "💾 Save Session"), Btn(btnLoadSession, "📂 Load Session"),
                    Btn(btnExportPDF, "🖨 Export PDF"), Btn(btnPostTraining, "✔ Post-Training"), Btn(btnAddInjury, "+ Injury"), lstInjuries));
            var phases = new WrapPanel();
            foreach (var (title, tag, minutes, desc, add, library, list) in new[]
            {
                ("WARM-UP", "WarmUp", txtWarmUpDuration, txtWarmUpDesc, btnAddWarmUpExercise, btnLoadWarmUpFromLibrary, lstWarmUpExercises),
                ("PREPARATORY", "Preparatory", txtPrepDuration, txtPrepDesc, btnAddPrepExercise, btnLoadPrepFromLibrary, lstPrepExercises),
                ("MAIN", "Main", txtMainDuration, txtMainDesc, btnAddMainExercise, btnLoadMainFromLibrary, lstMainExercises),
                ("COOL-DOWN", "CoolDown", txtCoolDuration, txtCoolDesc, btnAddCoolExercise, btnLoadCoolFromLibrary, lstCoolExercises),
            })
            {
                desc.AcceptsReturn = true;
                desc.TextWrapping = TextWrapping.Wrap;
                desc.Height = 60;
                list.ItemTemplate = RowTemplate(new[] { "Name", "DurationDisplay", "Category" }, click: btnRemoveExercise_Click, caption: "✕");
                phases.Children.Add(new Border
                {
                    BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1), Padding = new Thickness(8),
                    Margin = new Thickness(0, 0, 10, 10), Width = 330,
                    Child = Col(Caption(title), Field("Minutes", minutes, 60), Field("Description", desc, 300),
                        Line(Btn(add, "+ Drill", tag), Btn(library, "📚 From Library", tag)), list)
                });
            }
            lstExpectedPlayers.Height = 420;
            var expected = Col(Caption("Expected players"), Line(Btn(btnSelectAll, "All"), Btn(btnSelectNone, "None")), lstExpectedPlayers);
            var trainingGrid = Fill(trainingTop, Columns2(expected, new ScrollViewer { Content = phases, Margin = new Thickness(10, 0, 0, 0) }, 220, true));

            // TESTS: the entry form and the player's tests on the left, the chosen test's
            // figures, chart and history on the right, measurements below.
            txtTestCustomName.Visibility = Visibility.Collapsed;
            txtTestCustomName.Width = 200;
            txtTestValue.Text = "0.00";
            chkLowerIsBetter.Content = "Lower is better";
            cmbTestPlayer.ItemTemplate = RowTemplate(new[] { "JerseyNumber", "DisplayName" });
            lstPlayerTests.ItemTemplate = RowTemplate(new[] { "DisplayName" });
            lstPlayerTests.Height = 160;
            Cols(lstTestHistory, ("Date", "Date|dd/MM/yyyy"), ("Value", "Value"), ("Notes", "Notes"));
            Cols(lstAnthroHistory, ("Date", "Date|dd/MM/yyyy"), ("Height (cm)", "HeightCm"), ("Weight (kg)", "WeightKg"), ("Notes", "Notes"));
            lstTestHistory.Height = lstAnthroHistory.Height = 160;
            canvasTestChart.Height = 280;
            canvasTestChart.Background = Brushes.White;
            canvasTestChart.ClipToBounds = true;
            txtTestHeader.FontSize = 16;
            txtTestHeader.FontWeight = FontWeights.Bold;
            var testsLeft = Col(Field("Player", cmbTestPlayer, 200), Field("Test", cmbTestType, 200),
                Caption("Custom test name (Custom tests)"), txtTestCustomName,
                Line(Field("Unit", txtTestUnit, 80), chkLowerIsBetter), Field("Date", dpTestDate, 140),
                Line(Field("Result", txtTestValue, 80), Field("Notes", txtTestNotes, 110)), Btn(btnAddTestResult, "+ Add Result"),
                Caption("This player's tests"), lstPlayerTests,
                Caption("Height & weight"), Line(Field("Height (cm)", txtAnthroHeight, 80), Field("Weight (kg)", txtAnthroWeight, 80)),
                Field("Notes", txtAnthroNotes, 200), Btn(btnSaveAnthro, "💾 Save Measurement"), lstAnthroHistory);
            var testsRight = Col(txtTestHeader, txtTestSubHeader,
                Line(Figure("Best", txtTestBest), Figure("Latest", txtTestLatest), Figure("Trend", txtTestTrend)),
                canvasTestChart, Caption("History"), lstTestHistory);
            testsRight.Margin = new Thickness(10, 0, 0, 0);
            var testsGrid = new ScrollViewer { Content = Columns2(testsLeft, testsRight, 240, true) };

            // STATISTICS: filters and category buttons, then one panel per category.
            txtStatsTeamName.FontSize = 16;
            txtStatsTeamName.FontWeight = FontWeights.Bold;
            cmbStatPlayer.ItemTemplate = RowTemplate(new[] { "JerseyNumber", "DisplayName" });
            var statsTop = Col(txtStatsTeamName,
                Line(Btn(btnStatMatches, "Matches", "Matches"), Btn(btnStatTraining, "Training", "Training"), Btn(btnStatTests, "Tests", "Tests"),
                    Field("Season", cmbStatSeason), Field("Player", cmbStatPlayer, 200), Btn(btnExportExcel, "📊 Export to Excel")));
            Cols(lstStatTopScorers, ("Player", "PlayerName"), ("Goals", "Goals"), ("Assists", "Assists"), ("Key passes", "KeyPasses"));
            Cols(lstStatCards, ("Player", "PlayerName"), ("Yellow", "Yellow"), ("Red", "Red"), ("Clean sheets", "CleanSheets"));
            Cols(lstStatMatchLog, ("Date", "MatchDate|dd/MM/yyyy"), ("Opponent", "Opponent"), ("Type", "Type"), ("Result", "ResultDisplay"));
            lstStatTopScorers.Height = lstStatCards.Height = lstStatMatchLog.Height = 220;
            var zones = new System.Windows.Controls.Primitives.UniformGrid { Columns = 4 };
            foreach (var (caption, canvas) in new[] { ("Goals", zonePitchGoals), ("Chances", zonePitchChances), ("Assists", zonePitchAssists), ("Key passes", zonePitchKeyPasses) })
            {
                canvas.Height = 260;
                canvas.Margin = new Thickness(0, 0, 6, 0);
                zones.Children.Add(Col(Caption(caption), canvas));
            }
            panelShotMap.Child = zones;
            panelStatMatches.Children.Add(Col(
                Line(Figure("Played", txtStatMatchesPlayed), Figure("Wins", txtStatWins), Figure("Draws", txtStatDraws), Figure("Losses", txtStatLosses)),
                Line(Figure("Goals for", txtStatGoalsFor), Figure("Goals against", txtStatGoalsAgainst), Figure("Goal difference", txtStatGoalDiff), Figure("Clean sheets", txtStatCleanSheets)),
                Line(Figure("League", txtStatLeague), Figure("Cup", txtStatCup), Figure("Friendly", txtStatFriendly)),
                Columns2(Col(Caption("Top scorers"), Line(Btn(btnSortGoals, "Goals", "Goals"), Btn(btnSortAssists, "Assists", "Assists"), Btn(btnSortKeyPasses, "Key passes", "KeyPasses")), lstStatTopScorers),
                    Col(Caption("Discipline"), Line(Btn(btnSortDiscDefault, "Default", "Default"), Btn(btnSortDiscYellow, "Yellow", "Yellow"), Btn(btnSortDiscRed, "Red", "Red")), lstStatCards), 0),
                Caption("Zone maps"), panelShotMap,
                Line(Caption("Match log (double-click for details)"), Btn(btnExportMatchLog, "📊 Export Match Log")), lstStatMatchLog));
            Cols(lstStatAttendance, ("Player", "PlayerName"), ("Attended", "Present"), ("Attendance", "Pct"), ("Avg rating", "AvgRating"));
            Cols(lstStatSessionLog, ("Day", "Weekday"), ("Date", "DateStr"), ("Duration", "Duration"), ("Focus", "Focus"));
            lstStatAttendance.Height = lstStatSessionLog.Height = 300;
            panelStatTraining.Visibility = Visibility.Collapsed;
            panelStatTraining.Children.Add(Col(
                Line(Figure("Sessions", txtStatSessions), Figure("Attendance", txtStatAvgAttend), Figure("Avg rating", txtStatAvgRating)),
                Columns2(Col(Caption("Attendance per player"), lstStatAttendance), Col(Caption("Session log"), lstStatSessionLog), 0)));
            Cols(lstStatTestLeader, ("#", "Rank"), ("Player", "PlayerName"), ("Best", "Best"), ("Latest", "Latest"), ("Trend", "Trend"));
            lstStatTestLeader.Height = 300;
            panelStatTests.Visibility = Visibility.Collapsed;
            panelStatTests.Children.Add(Col(Field("Test", cmbStatTestType, 200), txtStatTestLeaderHeader, lstStatTestLeader));
            var statsGrid = new ScrollViewer { Content = Col(statsTop, panelStatMatches, panelStatTraining, panelStatTests) };

            // SEASON: status, settings and team targets, progress, player targets.
            bdSeasonStatus.Child = txtSeasonStatus;
            bdSeasonStatus.Padding = new Thickness(10, 4, 10, 4);
            bdSeasonStatus.HorizontalAlignment = HorizontalAlignment.Left;
            txtSeasonStatus.Foreground = Brushes.White;
            txtSeasonStatus.FontWeight = FontWeights.Bold;
            var progress = Col(Caption("Progress"));
            foreach (var (caption, figures, bar, pct) in new[]
            {
                ("Points", txtProgressPoints, pbPoints, txtProgressPointsPct),
                ("Goals for", txtProgressGoalsFor, pbGoalsFor, txtProgressGoalsForPct),
                ("Goals against", txtProgressGoalsAgainst, pbGoalsAgainst, txtProgressGoalsAgainstPct),
                ("Clean sheets", txtProgressCS, pbCS, txtProgressCSPct),
            })
            {
                bar.Width = 240;
                bar.Height = 14;
                bar.Margin = new Thickness(0, 0, 10, 0);
                figures.Width = 80;
                progress.Children.Add(Line(new TextBlock { Text = caption, Width = 110 }, figures, bar, pct));
            }
            Cols(lstPlayerTargets, ("Player", "PlayerName"), ("Pos", "Position"), ("Goals", "GoalsDisplay"), ("Goals %", "GoalsPct"),
                ("Assists", "AssistsDisplay"), ("Assists %", "AssistsPct"), ("Clean sheets", "CleanSheetsDisplay"), ("Conceded", "GoalsConcededDisplay"));
            ((GridView)lstPlayerTargets.View).Columns.Add(new GridViewColumn { Header = "Edit", CellTemplate = RowTemplate(new string[0], click: BtnEditPlayerTarget_Click, caption: "✎") });
            lstPlayerTargets.Height = 320;
            var seasonGrid = new ScrollViewer
            {
                Content = Col(bdSeasonStatus,
                    Line(Field("Team", txtSeasonTeamName), Field("Season", txtSeasonName), Field("Start", dpSeasonStart, 130), Field("End", dpSeasonEnd, 130)),
                    Caption("Team targets"),
                    Line(Field("Matches", txtTargetMatches, 70), Field("Points", txtTargetPoints, 70), Field("Goals for", txtTargetGoalsFor, 70),
                        Field("Goals against", txtTargetGoalsAgainst, 70), Field("Clean sheets", txtTargetCleanSheets, 70)),
                    Line(Btn(btnSaveSeason, "💾 Save Settings"), Btn(btnStartSeason, "▶ Start Season"), Btn(btnFinishSeason, "■ Finish Season"), Btn(btnNewSeason, "+ New Season")),
                    progress, Caption("Player targets (double-click or ✎ to edit)"), lstPlayerTargets)
            };

            // INFO: the version and the feedback and products links. BtnAboutLink_Click tells the
            // feedback buttons by their Name and posts to the address in their Tag: the feedback
            // stand-in in stubs/ (see the README).
            txtAboutVersion.Text = "v1.0.1";
            btnReportBug.Name = "btnReportBug";
            btnSuggestions.Name = "btnSuggestions";
            var infoGrid = Col(new TextBlock { Text = "⚽ Football Board", FontSize = 20, FontWeight = FontWeights.Bold },
                Figure("Version", txtAboutVersion),
                Line(Btn(btnReportBug, "🐞 Report a Bug", "http://localhost:5080/feedback"),
                    Btn(btnSuggestions, "💡 Send a Suggestion", "http://localhost:5080/feedback"),
                    Btn(btnProducts, "🌐 Our Products", "http://localhost:5080/")));

            // The match tab is index 1 and the info tab the last: the constructor and
            // BtnInfoTab_Click select them by position, and MainTabControl_SelectionChanged
            // finds the training tab by its exact header.
            foreach (var (header, content) in new (string, UIElement)[]
            {
                ("PLAYERS", playersTab), ("MATCH", matchGrid), ("TRAINING", trainingGrid), ("TESTS", testsGrid),
                ("STATISTICS", statsGrid), ("SEASON", seasonGrid), ("INFO", infoGrid),
            })
            {
                if (content is FrameworkElement fe) fe.Margin = new Thickness(10);
                MainTabControl.Items.Add(new TabItem { Header = header, Content = content });
            }
            MainTabControl.LayoutUpdated += PushInfoTabRight;

            var root = new DockPanel();
            DockPanel.SetDock(titleBar, Dock.Top);
            root.Children.Add(titleBar);
            root.Children.Add(MainTabControl);
            Content = root;

            // The phase boxes and the session form start from the new-session defaults.
            btnNewTraining_Click(btnNewTraining, new RoutedEventArgs());
        }

        /// <summary>
        /// A small bold caption above a group of controls.
        /// </summary>
        private static TextBlock Caption(string text) =>
            new TextBlock { Text = text, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 4) };

        /// <summary>
        /// Stacks the elements top to bottom.
        /// </summary>
        private static StackPanel Col(params UIElement[] children)
        {
            var sp = new StackPanel();
            foreach (var c in children) sp.Children.Add(c);
            return sp;
        }

        /// <summary>
        /// Puts the elements side by side, centred on one line.
        /// </summary>
        private static StackPanel Line(params UIElement[] children)
        {
            var sp = Col(children);
            sp.Orientation = Orientation.Horizontal;
            foreach (var c in children) if (c is FrameworkElement fe) fe.VerticalAlignment = VerticalAlignment.Center;
            return sp;
        }

        /// <summary>
        /// A grey label above an input of the given width.
        /// </summary>
        private static StackPanel Field(string label, FrameworkElement input, double width = 160)
        {
            input.Width = width;
            var sp = Col(new TextBlock { Text = label, Foreground = Brushes.Gray }, input);
            sp.Margin = new Thickness(0, 0, 10, 6);
            return sp;
        }

        /// <summary>
        /// A grey label beside a read-only value.
        /// </summary>
        private static StackPanel Figure(string label, TextBlock value)
        {
            value.FontWeight = FontWeights.SemiBold;
            value.Margin = new Thickness(0, 0, 18, 0);
            return Line(new TextBlock { Text = label + ":", Foreground = Brushes.Gray, Margin = new Thickness(0, 2, 6, 2) }, value);
        }

        /// <summary>
        /// Gives a button its caption and, where a handler reads one, its Tag.
        /// </summary>
        private static Button Btn(Button button, string caption, object? tag = null)
        {
            button.Content = caption;
            button.Tag = tag;
            button.Padding = new Thickness(10, 4, 10, 4);
            button.Margin = new Thickness(0, 0, 6, 6);
            return button;
        }

        /// <summary>
        /// Puts top above fill, which takes the rest of the height.
        /// </summary>
        private static DockPanel Fill(UIElement top, UIElement fill)
        {
            var dock = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            dock.Children.Add(top);
            dock.Children.Add(fill);
            return dock;
        }

        /// <summary>
        /// Two columns: left at the given width (or, with 0, both halves equal) and right taking
        /// the rest; with leftFixed false the right column has the fixed width instead.
        /// </summary>
        private static Grid Columns2(UIElement left, UIElement right, double width, bool leftFixed = false)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width > 0 && leftFixed ? new GridLength(width) : new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width > 0 && !leftFixed ? new GridLength(width) : new GridLength(1, GridUnitType.Star) });
            Grid.SetColumn(right, 1);
            grid.Children.Add(left);
            grid.Children.Add(right);
            return grid;
        }

        /// <summary>
        /// Shows each row's properties as GridView columns; a path may carry a format after "|".
        /// </summary>
        private static void Cols(ListView list, params (string Header, string Path)[] columns)
        {
            var view = new GridView();
            foreach (var (header, path) in columns)
            {
                var parts = path.Split('|');
                var binding = new Binding(parts[0]);
                if (parts.Length > 1) binding.StringFormat = parts[1];
                view.Columns.Add(new GridViewColumn { Header = header, DisplayMemberBinding = binding });
            }
            list.View = view;
        }

        /// <summary>
        /// A one-line row template: a check box bound to checkPath when given, a text per path,
        /// and, when click is given, a button whose Tag is the row.
        /// </summary>
        private static DataTemplate RowTemplate(string[] paths, string? checkPath = null, RoutedEventHandler? click = null, string caption = "")
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            if (checkPath != null)
            {
                var check = new FrameworkElementFactory(typeof(CheckBox));
                check.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(checkPath));
                check.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 2, 8, 2));
                panel.AppendChild(check);
            }
            foreach (var path in paths)
            {
                var text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, new Binding(path));
                text.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 2, 10, 2));
                panel.AppendChild(text);
            }
            if (click != null)
            {
                var button = new FrameworkElementFactory(typeof(Button));
                button.SetValue(ContentControl.ContentProperty, caption);
                button.SetBinding(FrameworkElement.TagProperty, new Binding());
                button.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, click);
                panel.AppendChild(button);
            }
            return new DataTemplate { VisualTree = panel };
        }
    }
}

