/*
 * Runs the match-preparation screen, from squad search through three numbered steps to a printed
 * lineup sheet. Loading the match builds one view model per squad player, and clicks in the match
 * list move each one between Available, Absent and Bench according to the current step. The assign
 * step then rebuilds the available and bench collections from those states. _positionAssignments
 * maps slot labels to players; formation change, load and reset clear it, and the print path reads
 * it. Printing builds a FlowDocument holding a pitch canvas drawn from _currentSlots and sends it
 * through the print dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class MainWindow
    {
        /// <summary>
        /// Filters the squad list by a case-insensitive substring of the full name; "son" also
        /// matches "Jackson". Empty text or the placeholder restores the whole Players collection
        /// in its own order. Any other text binds a fresh list sorted by jersey number, which won't
        /// follow later changes to Players until the text changes again.
        /// </summary>
        private void txtSearchPlayer_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Guards against the event firing before the list control exists.
            if (lstPlayers == null) return;
            var txt = txtSearchPlayer.Text.ToLower();
            // The text is lowercased first, so "Search..." also counts as the placeholder.
            if (string.IsNullOrWhiteSpace(txt) || txt == "search...")
                lstPlayers.ItemsSource = Players;
            else
                lstPlayers.ItemsSource = Players
                    .Where(p => p.FullName.ToLower().Contains(txt))
                    .OrderBy(p => p.JerseyNumber)
                    .ToList();
        }

        /// <summary>
        /// Slot labels depend on the formation, so every assignment is dropped and the starting
        /// players go back into the available pool before the pitch is redrawn.
        /// </summary>
        private void CmbMatchFormation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _positionAssignments.Clear();
            // A snapshot is taken because StartingLineup is cleared right after.
            foreach (var p in StartingLineup.ToList())
                AvailableForMatch.Add(p);
            StartingLineup.Clear();
            UpdateCounts();
            DrawPrepPitch();
        }

        /// <summary>
        /// Needs an opponent name before anything is reset. It clears every match collection and
        /// assignment and starts every squad player as Available. AvailableForMatch stays empty
        /// here until the assign step or a reset fills it from the view-model states.
        /// </summary>
        private void btnLoadMatchPlayers_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtMatchOpponent.Text))
            {
                MessageBox.Show("Enter opponent name first!");
                return;
            }
            AvailableForMatch.Clear();
            BenchPlayers.Clear();
            StartingLineup.Clear();
            _positionAssignments.Clear();
            // Replacing _matchPlayerVMs discards all earlier Absent and Bench choices. The jersey
            // ordering carries through to the list, the strips and the printout.
            _matchPlayerVMs = Players.OrderBy(p => p.JerseyNumber).Select(p => new MatchPlayerVM { Player = p, State = "Available" }).ToList();
            lstMatchPlayers.ItemsSource = _matchPlayerVMs;
            // The go-to-match button stays hidden until the assign step shows it again.
            btnGoToMatch.Visibility = Visibility.Collapsed;
            panelResetExport.Visibility = Visibility.Visible;
            SetMatchStep(1);
            UpdateCounts();
            UpdateBenchSummary();
            DrawPrepPitch();
        }

        /// <summary>
        /// _matchStep is stored before the null check, so the click logic follows the step even
        /// when the badge controls don't exist yet.
        /// </summary>
        private void SetMatchStep(int step)
        {
            _matchStep = step;
            if (stepBadge1 == null) return;

            // Update badge colours
            stepBadge1.Background = new SolidColorBrush(step == 1
                ? Color.FromRgb(0x29, 0x80, 0xB9)    // blue = active
                : Color.FromRgb(0x27, 0xAE, 0x60));  // green = done

            // The second badge has three looks: active on step 2, done once past it, and future
            // before it.
            stepBadge2.Background = new SolidColorBrush(step == 2
                ? Color.FromRgb(0xF3, 0x9C, 0x12)    // orange = active
                : step > 2
                    ? Color.FromRgb(0x27, 0xAE, 0x60) // green = done
                    : Color.FromRgb(0x55, 0x55, 0x55)); // grey = future

            stepBadge3.Background = new SolidColorBrush(step == 3
                ? Color.FromRgb(0x27, 0xAE, 0x60)    // green = active
                : Color.FromRgb(0x55, 0x55, 0x55));  // grey = future

            // Step label colours
            stepLabel1.Foreground = new SolidColorBrush(step == 1 ? Colors.White : Color.FromRgb(0x88, 0x88, 0x88));
            stepLabel2.Foreground = new SolidColorBrush(step == 2 ? Colors.White : Color.FromRgb(0x88, 0x88, 0x88));
            stepLabel3.Foreground = new SolidColorBrush(step == 3 ? Colors.White : Color.FromRgb(0x88, 0x88, 0x88));

            // Button enabled states
            btnStepAbsent.IsEnabled = step == 1;
            // Bench and assign stay enabled from step 1 onward, so the coach can jump ahead. The
            // absent button is enabled only while step 1 is current.
            btnStepBench.IsEnabled = step >= 1;
            btnStepAssign.IsEnabled = step >= 1;

            // Any step value other than 1 to 3 leaves the hint empty.
            txtStepHint.Text = step switch
            {
                1 => "Click players NOT in today's group (injured/absent) → red",
                2 => "Click players for the BENCH (substitutes) → orange",
                3 => "Click a + slot on the pitch to assign a player",
                _ => ""
            };
        }

        /// <summary>
        /// Puts every player back to Available and refills AvailableForMatch from the view models,
        /// which keeps jersey order because _matchPlayerVMs was built sorted. It also clears the
        /// bench, the starting lineup and every slot assignment, then returns to step 1.
        /// </summary>
        private void BtnResetLineup_Click(object sender, RoutedEventArgs e)
        {
            // Reset all to available
            foreach (var vm in _matchPlayerVMs) vm.State = "Available";
            AvailableForMatch.Clear();
            BenchPlayers.Clear();
            StartingLineup.Clear();
            _positionAssignments.Clear();
            foreach (var vm in _matchPlayerVMs)
                AvailableForMatch.Add(vm.Player);
            btnGoToMatch.Visibility = Visibility.Collapsed;
            SetMatchStep(1);
            UpdateBenchSummary();
            UpdateCounts();
            DrawPrepPitch();
        }

        /// <summary>
        /// Gathers what the printout needs. It falls back to "Opponent" for a blank opponent, "MY
        /// TEAM" when no season is loaded, and an empty formation when nothing is selected.
        /// </summary>
        private void BtnExportLineupPdf_Click(object sender, RoutedEventArgs e)
        {
            var opponent = txtMatchOpponent.Text.Trim();
            if (string.IsNullOrEmpty(opponent)) opponent = "Opponent";
            var teamName = _currentSeason?.TeamName ?? "MY TEAM";
            var formation = cmbMatchFormation.SelectedItem?.ToString() ?? "";

            // Collect assignments sorted by slot label
            var assigned = _positionAssignments
                .Where(kv => kv.Value != null)
                .OrderBy(kv => kv.Key)
                .ToList();

            // Bench and absent come from the view-model states rather than BenchPlayers, so they
            // reflect clicks made before the assign step.
            var bench = _matchPlayerVMs.Where(vm => vm.State == "Bench").ToList();
            var absent = _matchPlayerVMs.Where(vm => vm.State == "Absent").ToList();

            // Export proceeds if at least one slot is filled or at least one player is on the
            // bench.
            if (!assigned.Any() && !bench.Any())
            {
                MessageBox.Show("No lineup to export yet. Complete at least Step 3 first.",
                    "Nothing to export", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Any failure while building or printing is shown in a message box rather than
            // escaping the click handler.
            try
            {
                ExportLineupPdf(teamName, opponent, formation, assigned, bench, absent);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Export failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Lays the document out at the page size below and prints only if the dialog is confirmed;
        /// cancelling builds the document but sends nothing.
        /// </summary>
        private void ExportLineupPdf(
            string teamName,
            string opponent,
            string formation,
            List<KeyValuePair<string, Player>> assigned,
            List<MatchPlayerVM> bench,
            List<MatchPlayerVM> absent)
        {
            // A4 landscape (297 x 210mm = 1122 x 793 at 96dpi)
            const int PageWidth = 1122;
            const int PageHeight = 793;

            var doc = BuildLineupDocument(teamName, opponent, formation, bench, absent);

            // Paginate and send to the print dialog
            var paginator = ((System.Windows.Documents.IDocumentPaginatorSource)doc).DocumentPaginator;
            // The paginator breaks pages at this landscape size, and the print ticket below asks
            // the printer for the same A4 landscape so the layout matches the paper.
            paginator.PageSize = new Size(PageWidth, PageHeight);

            var dlg = new System.Windows.Controls.PrintDialog();
            dlg.PrintTicket.PageMediaSize = new System.Printing.PageMediaSize(System.Printing.PageMediaSizeName.ISOA4);
            dlg.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
            if (dlg.ShowDialog() == true)
            {
                // The job name carries the team and opponent so the print queue entry is
                // recognisable.
                dlg.PrintDocument(paginator, $"Lineup – {teamName} vs {opponent}");
            }
        }

        /// <summary>
        /// Adds blocks top to bottom: the title bar, the date and formation line, a rule, the
        /// starting-lineup heading and the pitch. The bench and absent sections are added only when
        /// their lists are non-empty.
        /// </summary>
        private System.Windows.Documents.FlowDocument BuildLineupDocument(
            string teamName,
            string opponent,
            string formation,
            List<MatchPlayerVM> bench,
            List<MatchPlayerVM> absent)
        {
            // Setting ColumnWidth to double.MaxValue makes the FlowDocument use one column across
            // the full page width instead of splitting text into several columns.
            var doc = new System.Windows.Documents.FlowDocument
            {
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 11,
                PagePadding = new Thickness(40, 30, 40, 30),
                ColumnWidth = double.MaxValue,
                Background = Brushes.White
            };

            // Title bar
            var titlePara = new System.Windows.Documents.Paragraph();
            titlePara.Background = new SolidColorBrush(Color.FromRgb(0x1A, 0x25, 0x2F));
            titlePara.Padding = new Thickness(12, 8, 12, 8);
            titlePara.Margin = new Thickness(0, 0, 0, 6);
            titlePara.TextAlignment = System.Windows.TextAlignment.Center;
            var titleRun = new System.Windows.Documents.Run(
                $"{teamName.ToUpper()}  vs  {opponent.ToUpper()}");
            titleRun.FontSize = 18;
            titleRun.FontWeight = FontWeights.Bold;
            titleRun.Foreground = Brushes.White;
            titlePara.Inlines.Add(titleRun);
            doc.Blocks.Add(titlePara);

            // Sub-header
            var subPara = new System.Windows.Documents.Paragraph();
            subPara.TextAlignment = System.Windows.TextAlignment.Center;
            subPara.Margin = new Thickness(0, 0, 0, 8);
            // The date is the day of printing, taken from DateTime.Today.
            var subRun = new System.Windows.Documents.Run(
                $"{DateTime.Today:dd MMMM yyyy}   |   Formation: {formation}");
            subRun.FontSize = 11;
            subRun.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0x50, 0x50));
            subPara.Inlines.Add(subRun);
            doc.Blocks.Add(subPara);

            // Horizontal rule
            doc.Blocks.Add(new System.Windows.Documents.Paragraph
            {
                BorderBrush = new SolidColorBrush(Color.FromRgb(0x1E, 0x50, 0xA0)),
                BorderThickness = new Thickness(0, 0, 0, 2),
                Margin = new Thickness(0, 0, 0, 8)
            });

            // "STARTING LINEUP" label
            doc.Blocks.Add(MakeLineupPara("STARTING LINEUP", 12, FontWeights.Bold,
                Color.FromRgb(0x1E, 0x50, 0xA0)));

            // Pitch visual
            var pitchCanvas = BuildPitchVisual(700, 380);
            // BlockUIContainer embeds the fixed 700 x 380 canvas as a block, so the pitch keeps
            // that size whatever the page width.
            var pitchContainer = new System.Windows.Documents.BlockUIContainer(pitchCanvas);
            pitchContainer.Margin = new Thickness(0, 4, 0, 12);
            doc.Blocks.Add(pitchContainer);

            // Bench section
            if (bench.Any())
            {
                doc.Blocks.Add(MakeLineupPara("BENCH", 11, FontWeights.Bold,
                    Color.FromRgb(0xC8, 0x64, 0x14)));
                var benchPara = new System.Windows.Documents.Paragraph();
                benchPara.Margin = new Thickness(0, 2, 0, 8);
                foreach (var vm in bench)
                {
                    // Each bench player becomes a padded run showing number, label and short role
                    // on its own background.
                    var innerRun = new System.Windows.Documents.Run(
                        $"  #{vm.JerseyNumber} {vm.DisplayLabel} ({vm.RoleShort})  ");
                    innerRun.FontSize = 11;
                    innerRun.Foreground = new SolidColorBrush(Color.FromRgb(0xB4, 0x50, 0x00));
                    innerRun.Background = new SolidColorBrush(Color.FromRgb(0xFF, 0xF8, 0xE1));
                    benchPara.Inlines.Add(innerRun);
                    // A plain two-space run after each entry keeps the shaded entries visually
                    // apart.
                    benchPara.Inlines.Add(new System.Windows.Documents.Run("  "));
                }
                doc.Blocks.Add(benchPara);
            }

            // Absent section
            if (absent.Any())
            {
                doc.Blocks.Add(MakeLineupPara("ABSENT / NOT IN GROUP", 11, FontWeights.Bold,
                    Color.FromRgb(0xA0, 0x28, 0x28)));
                var absentPara = new System.Windows.Documents.Paragraph();
                absentPara.Margin = new Thickness(0, 2, 0, 0);
                foreach (var vm in absent)
                {
                    var innerRun = new System.Windows.Documents.Run(
                        $"  #{vm.JerseyNumber} {vm.DisplayLabel}  ");
                    innerRun.FontSize = 11;
                    innerRun.Foreground = new SolidColorBrush(Color.FromRgb(0xA0, 0x28, 0x28));
                    innerRun.Background = new SolidColorBrush(Color.FromRgb(0xFF, 0xEB, 0xEE));
                    absentPara.Inlines.Add(innerRun);
                    absentPara.Inlines.Add(new System.Windows.Documents.Run("  "));
                }
                doc.Blocks.Add(absentPara);
            }

            return doc;
        }

        /// <summary>
        /// Builds a single-run heading paragraph with a small bottom margin, used for the section
        /// labels.
        /// </summary>
        private System.Windows.Documents.Paragraph MakeLineupPara(string text, double size,
            FontWeight weight, Color color)
        {
            var p = new System.Windows.Documents.Paragraph();
            p.Margin = new Thickness(0, 0, 0, 4);
            var r = new System.Windows.Documents.Run(text);
            r.FontSize = size;
            r.FontWeight = weight;
            r.Foreground = new SolidColorBrush(color);
            p.Inlines.Add(r);
            return p;
        }

        /// <summary>
        /// Draws a fixed pitch scaled to w x h: an outline inset 5% on every side, a halfway line,
        /// one penalty box at the bottom, a centre circle and a dot per slot. Slot positions are
        /// fractions of the canvas. At 700 x 380, a slot at RelX 0.5 and RelY 0.9 centres at (350,
        /// 342), and its 40-pixel dot is placed at (330, 322).
        /// </summary>
        private System.Windows.Controls.Canvas BuildPitchVisual(double w, double h)
        {
            var canvas = new System.Windows.Controls.Canvas { Width = w, Height = h };

            double sw = w, sh = h;

            // Green background
            canvas.Children.Add(new System.Windows.Shapes.Rectangle
            {
                Width = sw,
                Height = sh,
                Fill = new SolidColorBrush(Color.FromRgb(0x1B, 0x73, 0x3C)),
                RadiusX = 6,
                RadiusY = 6
            });

            // Lines helper
            static void AddLine(System.Windows.Controls.Canvas c, double x1, double y1, double x2, double y2)
            {
                c.Children.Add(new System.Windows.Shapes.Line
                {
                    X1 = x1, Y1 = y1, X2 = x2, Y2 = y2,
                    Stroke = new SolidColorBrush(Color.FromArgb(120, 255, 255, 255)),
                    StrokeThickness = 1
                });
            }

            // The lines go in order: top, bottom, left and right touchlines, then the halfway line
            // at mid-height.
            AddLine(canvas, sw * 0.05, sh * .05, sw * .95, sh * .05);
            AddLine(canvas, sw * 0.05, sh * .95, sw * .95, sh * .95);
            AddLine(canvas, sw * 0.05, sh * .05, sw * .05, sh * .95);
            AddLine(canvas, sw * 0.95, sh * .05, sw * .95, sh * .95);
            AddLine(canvas, sw * 0.05, sh * .5, sw * .95, sh * .5);

            // Penalty box
            var boxW = sw * .50;
            // The box is half the width and 18% of the height, centred horizontally and sitting on
            // the bottom line. At 700 x 380 that gives 350 x 68.4 at left 175 and top 361 - 68.4 =
            // 292.6.
            var boxH = sh * .18;
            var penBox = new System.Windows.Shapes.Rectangle
            {
                Width = boxW, Height = boxH,
                Stroke = new SolidColorBrush(Color.FromArgb(120,255,255,255)),
                StrokeThickness = 1,
                Fill = Brushes.Transparent
            };
            canvas.Children.Add(penBox);
            Canvas.SetLeft(penBox, (sw - boxW) / 2);
            Canvas.SetTop(penBox, sh * .95 - boxH);

            // Centre circle
            var circle = new System.Windows.Shapes.Ellipse
            {
                Width = sw * .18, Height = sw * .18,
                Stroke = new SolidColorBrush(Color.FromArgb(120,255,255,255)),
                StrokeThickness = 1,
                Fill = Brushes.Transparent
            };
            canvas.Children.Add(circle);
            // Both diameter and offsets use the width, so the circle stays round on a non-square
            // canvas. At 700 x 380 the diameter is 126, placed at left 287 and top 190 - 63 = 127.
            Canvas.SetLeft(circle, sw * .5 - sw * .09);
            Canvas.SetTop(circle, sh * .5 - sw * .09);

            // Position dots
            foreach (var slot in _currentSlots)
            {
                // player stays null when the label has no entry or maps to null, and both cases
                // draw an empty slot.
                _positionAssignments.TryGetValue(slot.Label, out var player);
                double cx = slot.RelX * sw;
                double cy = slot.RelY * sh;
                double r = 20;

                // A Grid is used so the ellipse fills it and the text centres over it; with r = 20
                // the dot is 40 x 40.
                var dotGrid = new System.Windows.Controls.Grid { Width = r * 2, Height = r * 2 };
                dotGrid.Children.Add(new System.Windows.Shapes.Ellipse
                {
                    Fill = player != null
                        ? new SolidColorBrush(Color.FromRgb(0x27, 0xAE, 0x60))
                        : new SolidColorBrush(Color.FromArgb(140, 15, 15, 50)),
                    Stroke = player != null
                        ? new SolidColorBrush(Color.FromRgb(0x58, 0xD6, 0x8D))
                        : new SolidColorBrush(Color.FromArgb(180, 255, 255, 255)),
                    StrokeThickness = player != null ? 2 : 1
                });
                // A filled slot shows the jersey number in a larger font, while an empty slot
                // shows its label at size 8 to fit inside the dot.
                dotGrid.Children.Add(new System.Windows.Controls.TextBlock
                {
                    Text = player != null ? player.JerseyNumber.ToString() : slot.Label,
                    Foreground = Brushes.White,
                    FontWeight = FontWeights.Bold,
                    FontSize = player != null ? 12 : 8,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                });

                canvas.Children.Add(dotGrid);
                Canvas.SetLeft(dotGrid, cx - r);
                Canvas.SetTop(dotGrid, cy - r);

                if (player != null)
                {
                    // The name under a filled dot prefers the nickname and falls back to the last
                    // name. It is placed in a 60-wide box starting 30 left of the centre, just
                    // below the dot.
                    var nameStr = !string.IsNullOrEmpty(player.Nickname) ? player.Nickname : player.LastName;
                    var nameTb = new System.Windows.Controls.TextBlock
                    {
                        Text = nameStr,
                        Foreground = Brushes.White,
                        FontSize = 9,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        Width = 60
                    };
                    canvas.Children.Add(nameTb);
                    Canvas.SetLeft(nameTb, cx - 30);
                    Canvas.SetTop(nameTb, cy + r + 1);
                }
            }

            return canvas;
        }

        /// <summary>
        /// The first two step buttons only switch the click mode; no player state changes here.
        /// </summary>
        private void BtnStepAbsent_Click(object sender, RoutedEventArgs e) => SetMatchStep(1);
        private void BtnStepBench_Click(object sender, RoutedEventArgs e) => SetMatchStep(2);
        /// <summary>
        /// Rebuilds AvailableForMatch and BenchPlayers from the view-model states and leaves absent
        /// players out of both. StartingLineup and _positionAssignments are left untouched, so
        /// earlier placements survive re-entering this step, and the starters stay out of the pool.
        /// </summary>
        private void BtnStepAssign_Click(object sender, RoutedEventArgs e)
        {
            AvailableForMatch.Clear();
            BenchPlayers.Clear();
            foreach (var vm in _matchPlayerVMs)
            {
                if (vm.State == "Available" && !StartingLineup.Contains(vm.Player)) AvailableForMatch.Add(vm.Player);
                else if (vm.State == "Bench") BenchPlayers.Add(vm.Player);
            }
            UpdateBenchSummary();
            SetMatchStep(3);
            btnGoToMatch.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// In step 1 a click toggles Absent, and a bench player clicked there becomes Absent. In
        /// step 2 it toggles Bench but ignores absent players. In step 3 it changes nothing but
        /// still refreshes the summary.
        /// </summary>
        private void LstMatchPlayers_Click(object sender, MouseButtonEventArgs e)
        {
            if (!(lstMatchPlayers.SelectedItem is MatchPlayerVM vm)) return;

            if (_matchStep == 1)
            {
                vm.State = vm.State == "Absent" ? "Available" : "Absent";
            }
            else if (_matchStep == 2)
            {
                if (vm.State == "Absent") return;
                vm.State = vm.State == "Bench" ? "Available" : "Bench";
            }

            UpdateBenchSummary();
            // Clearing the selection stops a later click that selects no row from toggling the
            // previous player again.
            lstMatchPlayers.SelectedItem = null;
        }

        /// <summary>
        /// Recounts bench and absent from the view-model states. Every control is null-checked
        /// because this can run before they exist.
        /// </summary>
        private void UpdateBenchSummary()
        {
            var bench = _matchPlayerVMs.Where(vm => vm.State == "Bench").ToList();
            var absent = _matchPlayerVMs.Where(vm => vm.State == "Absent").ToList();

            if (lblBenchCount != null) lblBenchCount.Text = $"BENCH ({bench.Count})";
            if (lblAbsentCount != null) lblAbsentCount.Text = $"ABSENT ({absent.Count})";
            if (lblBenchNames != null) lblBenchNames.Text = "";

            // New lists are bound on every call, so the strips always show the current states.
            if (lstBenchStrip != null) lstBenchStrip.ItemsSource = bench;
            if (lstAbsentStrip != null) lstAbsentStrip.ItemsSource = absent;
        }

        /// <summary>
        /// The prep pitch is redrawn whenever its canvas is resized.
        /// </summary>
        private void PrepPitchCanvas_SizeChanged(object sender, SizeChangedEventArgs e) => DrawPrepPitch();
        private void lstAvailableForMatch_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) { }
        private void lstAvailableForMatch_PreviewMouseMove(object sender, MouseEventArgs e) { }
    }
}
