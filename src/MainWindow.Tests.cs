/*
 * Handles the player tests and body-measurement parts of the main window. Test results are grouped
 * into one PlayerTestRecord per player and test type, kept in _allTestRecords and written as one
 * JSON file per record. Choosing a player refreshes the test list and measurement history.
 * Choosing a test from that list sets _currentTestRecord and fills the best, latest and trend
 * figures and the line chart, which is redrawn whenever the canvas is resized. Height and weight
 * entries are AnthroRecord files kept in _anthroRecords, and each save also updates the player's
 * own height and weight.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using FootballBoardV1.Models;
using Path = System.IO.Path;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each record goes to its own file named after its Id, and the whole file is rewritten on
        /// every save. All results for one player and test therefore live in a single file.
        /// </summary>
        private void SaveTestRecord(PlayerTestRecord rec)
        {
            Directory.CreateDirectory(testsPath);
            var path = Path.Combine(testsPath, rec.Id + ".json");
            File.WriteAllText(path, JsonSerializer.Serialize(rec, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// The list refresh clears the chart too, so no test stays shown for a player who is no
        /// longer selected.
        /// </summary>
        private void cmbTestPlayer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshPlayerTestList();
            RefreshAnthroHistory();
            ClearTestChart();
        }

        private void cmbTestType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbTestType.SelectedItem == null) return;
            // The combo item is read through dynamic at run time, so an item without a Value that
            // converts to PhysicalTestType throws here.
            var selectedType = (PhysicalTestType)((dynamic)cmbTestType.SelectedItem).Value;
            txtTestCustomName.Visibility = selectedType == PhysicalTestType.Custom ? Visibility.Visible : Visibility.Collapsed;

            // Auto-set unit and direction for known tests
            switch (selectedType)
            {
                // These defaults are only read when a new record is created in
                // btnAddTestResult_Click. Changing the unit or direction later has no effect on a
                // record that already exists.
                case PhysicalTestType.Sprint10m:
                case PhysicalTestType.Sprint30m:
                case PhysicalTestType.Sprint50m:
                case PhysicalTestType.CoordLadder:
                case PhysicalTestType.Dribbling:
                    txtTestUnit.Text = "sec";
                    chkLowerIsBetter.IsChecked = true;
                    break;
                case PhysicalTestType.Standing_Jump:
                case PhysicalTestType.Running_Jump:
                    txtTestUnit.Text = "cm";
                    chkLowerIsBetter.IsChecked = false;
                    break;
                case PhysicalTestType.YoYo:
                case PhysicalTestType.BeepTest:
                    txtTestUnit.Text = "level";
                    chkLowerIsBetter.IsChecked = false;
                    break;
                case PhysicalTestType.ShootingAccuracy:
                    txtTestUnit.Text = "goals/10";
                    chkLowerIsBetter.IsChecked = false;
                    break;
                case PhysicalTestType.Heading:
                    txtTestUnit.Text = "goals/5";
                    chkLowerIsBetter.IsChecked = false;
                    break;
                case PhysicalTestType.Passing:
                    txtTestUnit.Text = "score";
                    chkLowerIsBetter.IsChecked = false;
                    break;
                default:
                    txtTestUnit.Text = "score";
                    chkLowerIsBetter.IsChecked = false;
                    break;
            }
        }

        private void lstPlayerTests_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection leaves _currentTestRecord and the view unchanged.
            if (lstPlayerTests.SelectedItem is PlayerTestRecord rec)
            {
                _currentTestRecord = rec;
                RefreshTestResultsView(rec);
            }
        }

        private void btnAddTestResult_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: player, then test type, then value. The first failure shows a
            // message and stops without saving.
            if (!(cmbTestPlayer.SelectedItem is Player player))
            { MessageBox.Show("Select a player."); return; }
            if (cmbTestType.SelectedItem == null)
            { MessageBox.Show("Select a test type."); return; }
            // Commas become dots before the invariant parse, so "12,5" reads as 12.5. A value such
            // as "1,234.5" turns into "1.234.5" and is rejected.
            if (!double.TryParse(txtTestValue.Text.Replace(",", "."),
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out double val))
            { MessageBox.Show("Enter a valid numeric result."); return; }

            var selectedType = (PhysicalTestType)((dynamic)cmbTestType.SelectedItem).Value;
            // Find or create test record for this player + type
            var rec = _allTestRecords.FirstOrDefault(r => r.PlayerId == player.Id
                                                          && r.TestType == selectedType
                                                          && (selectedType != PhysicalTestType.Custom
                                                              || r.CustomName == txtTestCustomName.Text));
            // Built-in tests match on player and type alone; Custom tests must also match the
            // typed name exactly. A new record takes its unit and direction from the form at this
            // moment.
            if (rec == null)
            {
                rec = new PlayerTestRecord
                {
                    PlayerId = player.Id,
                    PlayerName = player.DisplayName,
                    TestType = selectedType,
                    CustomName = selectedType == PhysicalTestType.Custom ? txtTestCustomName.Text : string.Empty,
                    Unit = txtTestUnit.Text,
                    LowerIsBetter = chkLowerIsBetter.IsChecked ?? false
                };
                _allTestRecords.Add(rec);
            }

            // A missing date falls back to today.
            rec.Results.Add(new TestResult
            {
                Date = dpTestDate.SelectedDate ?? DateTime.Today,
                Value = val,
                Notes = txtTestNotes.Text
            });
            // Results are kept in ascending date order, because the view takes Last() as the
            // latest result and the chart draws left to right. A back-dated entry dated 3 March,
            // added after one from 10 March, is placed before it.
            rec.Results = rec.Results.OrderBy(r => r.Date).ToList();

            SaveTestRecord(rec);
            RefreshPlayerTestList();
            // Setting ItemsSource again keeps a selection the new list still holds, and then
            // selecting it raises no SelectionChanged, so the record's view is drawn here as well.
            lstPlayerTests.SelectedItem = _allTestRecords.FirstOrDefault(r => r.Id == rec.Id);
            _currentTestRecord = rec;
            RefreshTestResultsView(rec);
            txtTestValue.Text = "0.00";
            txtTestNotes.Text = string.Empty;
        }

        private void RefreshPlayerTestList()
        {
            // With no player selected, the list is emptied.
            if (!(cmbTestPlayer.SelectedItem is Player player)) { lstPlayerTests.ItemsSource = null; return; }
            var tests = _allTestRecords.Where(r => r.PlayerId == player.Id).ToList();
            lstPlayerTests.ItemsSource = tests;
            ClearTestChart();
            _currentTestRecord = null;
        }

        private void RefreshTestResultsView(PlayerTestRecord rec)
        {
            // If no player is selected, the null DisplayName concatenates as empty text.
            txtTestHeader.Text = (cmbTestPlayer.SelectedItem as Player)?.DisplayName + "  —  " + rec.DisplayName;
            txtTestSubHeader.Text = "Unit: " + rec.Unit + "  |  " + (rec.LowerIsBetter ? "Lower is better" : "Higher is better");
            lstTestHistory.ItemsSource = rec.Results.OrderByDescending(r => r.Date).ToList();

            // The chained assignment puts a dash in all three fields. ClearTestChart then also
            // replaces the header just set with its placeholder and empties the history list.
            if (!rec.Results.Any()) { txtTestBest.Text = txtTestLatest.Text = txtTestTrend.Text = "—"; ClearTestChart(); return; }

            // "Best" depends on direction. For sprint times of 4.2 and 3.9 with LowerIsBetter it
            // is 3.9; for jumps it would be the maximum.
            double best = rec.LowerIsBetter
                ? rec.Results.Min(r => r.Value)
                : rec.Results.Max(r => r.Value);
            // This relies on Results being sorted by ascending date.
            double latest = rec.Results.Last().Value;
            txtTestBest.Text = best.ToString("F2");
            txtTestLatest.Text = latest.ToString("F2");

            // The trend compares the latest result with the one before it in date order. For a
            // sprint going from 4.10 to 3.95 (lower is better), diff is -0.15, so it shows "▲
            // +0.15". A difference of exactly zero counts as not improved and shows "▼ -0.00".
            if (rec.Results.Count >= 2)
            {
                double prev = rec.Results[rec.Results.Count - 2].Value;
                double diff = latest - prev;
                bool improved = rec.LowerIsBetter ? diff < 0 : diff > 0;
                txtTestTrend.Text = improved ? "▲ +" + Math.Abs(diff).ToString("F2") : "▼ -" + Math.Abs(diff).ToString("F2");
                txtTestTrend.Foreground = new SolidColorBrush(improved
                    ? Color.FromRgb(39, 174, 96) : Color.FromRgb(192, 57, 43));
            }
            else
            {
                // With a single result there is nothing to compare, so a dash is shown in a third
                // color.
                txtTestTrend.Text = "—";
                txtTestTrend.Foreground = new SolidColorBrush(Color.FromRgb(243, 156, 18));
            }

            DrawTestChart(rec);
        }

        /// <summary>
        /// This resets only the visible panel. _currentTestRecord is left as it was.
        /// </summary>
        private void ClearTestChart()
        {
            canvasTestChart.Children.Clear();
            txtTestHeader.Text = "Select a player and test";
            txtTestSubHeader.Text = "";
            txtTestBest.Text = "—";
            txtTestLatest.Text = "—";
            txtTestTrend.Text = "—";
            lstTestHistory.ItemsSource = null;
        }

        private void DrawTestChart(PlayerTestRecord rec)
        {
            canvasTestChart.Children.Clear();
            if (rec.Results.Count < 1) return;

            // Before layout, ActualWidth and ActualHeight are 0, so a 500×300 fallback is used.
            // With it, chartW = 500−46−16 = 438 and chartH = 300−16−36 = 248.
            double w = canvasTestChart.ActualWidth > 20 ? canvasTestChart.ActualWidth : 500;
            double h = canvasTestChart.ActualHeight > 20 ? canvasTestChart.ActualHeight : 300;
            double marginLeft = 46, marginRight = 16, marginTop = 16, marginBottom = 36;
            double chartW = w - marginLeft - marginRight;
            double chartH = h - marginTop - marginBottom;

            var values = rec.Results.Select(r => r.Value).ToList();
            double min = values.Min();
            double max = values.Max();
            // If all values are equal, the range would be zero and cause a division by zero at the
            // y mapping. Widening it by 1 on each side puts such points at mid-height.
            if (Math.Abs(max - min) < 0.0001) { min -= 1; max += 1; }

            // Points are spread evenly by index, not by date. Five results give xStep = 438/4 =
            // 109.5. With one result the step is never used, because i is 0 and the point sits at
            // marginLeft.
            double xStep = rec.Results.Count > 1 ? chartW / (rec.Results.Count - 1) : chartW / 2;

            // Grid lines
            var gridBrush = new SolidColorBrush(Color.FromArgb(60, 150, 150, 150));
            // Five dashed lines mark the edges and quarters of the plot area. Labels run from max
            // at the top down to min at the bottom: for min 10 and max 14 they read 14, 13, 12,
            // 11, 10.
            for (int g = 0; g <= 4; g++)
            {
                double y = marginTop + chartH * g / 4.0;
                canvasTestChart.Children.Add(new Line
                {
                    X1 = marginLeft,
                    Y1 = y,
                    X2 = w - marginRight,
                    Y2 = y,
                    Stroke = gridBrush,
                    StrokeThickness = 1,
                    StrokeDashArray = new System.Windows.Media.DoubleCollection { 4, 4 }
                });
                double lval = max - (max - min) * g / 4.0;
                var yLbl = new TextBlock
                {
                    Text = lval.ToString("F1"),
                    FontSize = 9,
                    Foreground = new SolidColorBrush(Color.FromRgb(120, 120, 120))
                };
                Canvas.SetLeft(yLbl, 2);
                Canvas.SetTop(yLbl, y - 8);
                canvasTestChart.Children.Add(yLbl);
            }

            var lineBrush = new SolidColorBrush(Color.FromRgb(41, 128, 185));
            Point? prev = null;

            for (int i = 0; i < rec.Results.Count; i++)
            {
                double x = marginLeft + i * xStep;
                // Canvas y grows downward, so the fraction is inverted. With the fallback size,
                // max maps to y = 16 and min maps to 16+248 = 264.
                double y = marginTop + chartH * (1 - (rec.Results[i].Value - min) / (max - min));

                // Each point after the first is joined to the one before it by a line segment.
                if (prev.HasValue)
                {
                    canvasTestChart.Children.Add(new Line
                    {
                        X1 = prev.Value.X,
                        Y1 = prev.Value.Y,
                        X2 = x,
                        Y2 = y,
                        Stroke = lineBrush,
                        StrokeThickness = 2.5
                    });
                }

                var dot = new Ellipse
                {
                    Width = 8,
                    Height = 8,
                    Fill = new SolidColorBrush(Color.FromRgb(41, 128, 185)),
                    Stroke = Brushes.White,
                    StrokeThickness = 1.5
                };
                // Offsetting by half the 8-pixel size centres the dot on the data point.
                Canvas.SetLeft(dot, x - 4);
                Canvas.SetTop(dot, y - 4);
                canvasTestChart.Children.Add(dot);

                // Date labels are rotated −35° about their own centre and placed just below the
                // plot area.
                var xLbl = new TextBlock
                {
                    Text = rec.Results[i].Date.ToString("dd/MM"),
                    FontSize = 9,
                    Foreground = new SolidColorBrush(Color.FromRgb(100, 100, 100)),
                    RenderTransformOrigin = new Point(0.5, 0.5),
                    RenderTransform = new RotateTransform(-35)
                };
                Canvas.SetLeft(xLbl, x - 14);
                Canvas.SetTop(xLbl, h - marginBottom + 4);
                canvasTestChart.Children.Add(xLbl);

                prev = new Point(x, y);
            }
        }

        private void canvasTestChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This redraws at the new size. Without it, the chart would keep the geometry from the
            // previous size.
            if (_currentTestRecord != null) DrawTestChart(_currentTestRecord);
        }

        // ============================================================
        // Anthropometry
        // ============================================================
        private string anthroPath => Path.Combine(dataPath, "Anthropometry");
        private string testsPath => Path.Combine(dataPath, "Tests");

        /// <summary>
        /// Reads every *.json file in the folder as a T; a missing folder gives an empty list, and,
        /// as with the other loaders, a file that can't be read or parsed is skipped silently.
        /// </summary>
        private static List<T> LoadJsonFolder<T>(string folder) where T : class
        {
            var result = new List<T>();
            if (!Directory.Exists(folder)) return result;
            foreach (var f in Directory.GetFiles(folder, "*.json"))
            {
                try
                {
                    var item = JsonSerializer.Deserialize<T>(File.ReadAllText(f));
                    if (item != null) result.Add(item);
                }
                catch { }
            }
            return result;
        }

        /// <summary>
        /// Runs once the window has loaded: reads every test record and measurement from disk,
        /// fills the player and test-type choices, selects the first type (which sets its unit
        /// and direction), dates new results today and clears the chart.
        /// </summary>
        private void InitTestsTab()
        {
            _allTestRecords = LoadJsonFolder<PlayerTestRecord>(testsPath);
            LoadAnthroRecords();

            cmbTestPlayer.ItemsSource = Players;
            // Each item carries the Value that the handlers read through dynamic, and a Name to
            // show.
            cmbTestType.ItemsSource = Enum.GetValues<PhysicalTestType>()
                .Select(t => new { Value = t, Name = t.ToString().Replace("_", " ") }).ToList();
            cmbTestType.DisplayMemberPath = "Name";
            cmbTestType.SelectedIndex = 0;
            dpTestDate.SelectedDate = DateTime.Today;
            ClearTestChart();
        }

        private void LoadAnthroRecords()
        {
            // Records already loaded are dropped before reading. A missing folder therefore leaves
            // the list empty.
            _anthroRecords.Clear();
            if (!Directory.Exists(anthroPath)) return;
            foreach (var f in Directory.GetFiles(anthroPath, "*.json"))
            {
                try
                {
                    // A file that fails to read or parse is skipped silently, as is one that
                    // deserializes to null.
                    var r = System.Text.Json.JsonSerializer.Deserialize<AnthroRecord>(File.ReadAllText(f));
                    if (r != null) _anthroRecords.Add(r);
                }
                catch { }
            }
        }

        /// <summary>
        /// This works like SaveTestRecord: one indented JSON file per record, named by its Id, in a
        /// folder created on demand.
        /// </summary>
        private void SaveAnthroRecord(AnthroRecord rec)
        {
            Directory.CreateDirectory(anthroPath);
            var path = Path.Combine(anthroPath, rec.Id + ".json");
            File.WriteAllText(path,
                System.Text.Json.JsonSerializer.Serialize(rec,
                    new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        }

        private void RefreshAnthroHistory()
        {
            // With no player selected, the list and the fields keep whatever they showed before.
            if (!(cmbTestPlayer.SelectedItem is Player player)) return;
            // Sorting newest first makes history[0] the most recent measurement, which prefills
            // the entry fields.
            var history = _anthroRecords
                .Where(r => r.PlayerId == player.Id)
                .OrderByDescending(r => r.Date)
                .ToList();
            lstAnthroHistory.ItemsSource = history;

            if (history.Any())
            {
                txtAnthroHeight.Text = history[0].HeightCm > 0 ? history[0].HeightCm.ToString("F1") : "0";
                txtAnthroWeight.Text = history[0].WeightKg > 0 ? history[0].WeightKg.ToString("F1") : "0";
            }
            else
            {
                // Pre-fill from player's current values
                txtAnthroHeight.Text = player.Height > 0 ? player.Height.ToString("F1") : "0";
                txtAnthroWeight.Text = player.Weight > 0 ? player.Weight.ToString("F1") : "0";
            }
        }

        private void btnSaveAnthro_Click(object sender, RoutedEventArgs e)
        {
            if (!(cmbTestPlayer.SelectedItem is Player player))
            { MessageBox.Show("Select a player first."); return; }
            // Parsing follows the same comma handling as test values. Zero or negative heights and
            // weights are rejected as well as non-numbers.
            if (!double.TryParse(txtAnthroHeight.Text.Replace(",", "."),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out double hCm) || hCm <= 0)
            { MessageBox.Show("Enter a valid height."); return; }
            if (!double.TryParse(txtAnthroWeight.Text.Replace(",", "."),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out double wKg) || wKg <= 0)
            { MessageBox.Show("Enter a valid weight."); return; }

            // Every save adds a new entry dated now. Saving twice in one day keeps both entries,
            // and the time of day puts the later one first in the history.
            var rec = new AnthroRecord
            {
                PlayerId = player.Id,
                Date = DateTime.Now,
                HeightCm = hCm,
                WeightKg = wKg,
                Notes = txtAnthroNotes.Text.Trim()
            };
            // The record is added in memory and written to disk. It then becomes the newest entry
            // when the history is refreshed.
            _anthroRecords.Add(rec);
            SaveAnthroRecord(rec);

            // Update player record too
            player.Height = hCm;
            player.Weight = wKg;
            player.LastPhysicalUpdate = rec.Date;
            // The player's stored height, weight and last physical date follow the latest
            // measurement, which is what the form falls back to when a player has no history.
            SavePlayerToFile(player);
            // The roster's detail panel is filled only on a selection change, so it is reloaded
            // when it shows this player.
            if (lstPlayers.SelectedItem == player) lstPlayers_SelectionChanged(lstPlayers, null);

            txtAnthroNotes.Text = "";
            RefreshAnthroHistory();
        }

        /// <summary>
        /// Folder paths under dataPath for match and session data.
        /// </summary>
        private string matchesDataPath => Path.Combine(dataPath, "Matches");

        private string trainingDataPath => Path.Combine(dataPath, "Sessions");
    }
}
