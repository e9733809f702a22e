/*
 * Builds the statistics views of the main window: four zone heat maps on canvases, a sorted
 * top-scorer list, an Excel match log and a detail popup for one match. RefreshShotMap flattens
 * the events of the given matches, optionally keeps one player's events, buckets each event type
 * into a 5-by-4 grid with CountUnifiedZones, and hands each grid to RenderUnifiedZoneMap, which
 * redraws its canvas from scratch. ApplyScorerSort works only on rows already held in
 * _cachedScorerRows and on the key in _scorerSort. The export and the drilldown both start from
 * GetFilteredMatchesBySeason and look only at finished matches, and the drilldown can pass its
 * match on to ExportSingleMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using FootballBoardV1.Models;
using Microsoft.Win32;
using ClosedXML.Excel;

namespace FootballBoardV1;

public partial class MainWindow
{
    // ═════════════════════════════════════════════════════════════════════════
    // RENDER SHOT MAP
    // ═════════════════════════════════════════════════════════════════════════
    private void RefreshShotMap(List<Match> matches, Player? filterPlayer)
    {
        // Nothing is drawn while panelShotMap is missing; each canvas is also checked on its own
        // inside RenderUnifiedZoneMap.
        if (panelShotMap == null) return;

        // A match whose Events is null adds nothing here instead of throwing.
        List<MatchEvent> allEv = matches.SelectMany(m => m.Events ?? new List<MatchEvent>()).ToList();

        // The filter compares only PlayerId, so events with any other id drop out, including those
        // not tied to a squad player.
        if (filterPlayer != null)
            allEv = allEv.Where(ev => ev.PlayerId == filterPlayer.Id).ToList();

        // The same filtered list is counted four times, once per event type, and each map gets its
        // own colour.
        RenderUnifiedZoneMap(zonePitchGoals,   CountUnifiedZones(allEv, "Goal"),      "#27AE60");
        RenderUnifiedZoneMap(zonePitchChances, CountUnifiedZones(allEv, "Chance"),    "#9B59B6");
        RenderUnifiedZoneMap(zonePitchAssists, CountUnifiedZones(allEv, "Assist"),    "#2980B9");
        RenderUnifiedZoneMap(zonePitchKeyPasses, CountUnifiedZones(allEv, "Key Pass"), "#E67E22");
    }

    /// <summary>
    /// Returns counts indexed [row, column]: 5 rows down the pitch and 4 columns across. ZoneX and
    /// ZoneY are scaled as fractions, e.g. ZoneX 0.6 gives 2.4, so column 2, and ZoneY 1.0 gives 5,
    /// which is clamped to row 4. Values above 1 land in the last row or column.
    /// </summary>
    private int[,] CountUnifiedZones(List<MatchEvent> events, string eventType)
    {
        var zones = new int[ShotMapRows, ShotMapCols];
        foreach (var ev in events)
        {
            // The type match ignores case, and an event with a null EventType never matches.
            if (!(ev.EventType?.Equals(eventType, StringComparison.OrdinalIgnoreCase) == true)) continue;
            // Events with a negative coordinate are never counted.
            if (ev.ZoneX < 0 || ev.ZoneY < 0) continue;

            int px = Math.Min(ShotMapCols - 1, (int)(ev.ZoneX * ShotMapCols));
            int py = Math.Min(ShotMapRows - 1, (int)(ev.ZoneY * ShotMapRows));
            zones[py, px]++;
        }
        return zones;
    }

    /// <summary>
    /// The canvas is cleared first so each call replaces the previous drawing. If it is under 10
    /// pixels in either direction, for example before layout has measured it, the canvas stays
    /// empty.
    /// </summary>
    private void RenderUnifiedZoneMap(Canvas? canvas, int[,] zones, string color)
    {
        if (canvas == null) return;
        canvas.Children.Clear();

        double W = canvas.ActualWidth;
        double H = canvas.ActualHeight;
        if (W < 10 || H < 10) return;

        // The total over all 20 cells is the base for the percentages and shading below.
        int total = 0;
        for (int y = 0; y < ShotMapRows; y++)
            for (int x = 0; x < ShotMapCols; x++)
                total += zones[y, x];

        var baseColor  = (Color)ColorConverter.ConvertFromString(color);
        var zoneDim    = new SolidColorBrush(Color.FromArgb(60, 255, 255, 255));
        var fillLines  = new SolidColorBrush(Color.FromArgb(0,  255, 255, 255));

        // Draw Pitch Background
        canvas.Children.Add(new Rectangle 
        { 
            Width = W, Height = H, 
            Fill = new SolidColorBrush(Color.FromRgb(27, 115, 60)), // Emerald Green
        });

        // Full-Pitch Layout Math
        double pitchW = W * 0.90;
        // The pitch takes 90% of the width and is centred, leaving 5% each side; vertically it
        // keeps a 2% margin top and bottom. For W = 200 this gives pitchW = 180 and left = 10.
        double left   = (W - pitchW) / 2;
        double top    = H * 0.02;
        double bottom = H * 0.98;

        // Touch and Goal Lines
        MkPitchLine(left, top, left + pitchW, top, null, canvas);
        MkPitchLine(left, bottom, left + pitchW, bottom, null, canvas);
        MkPitchLine(left, top, left, bottom, null, canvas);
        MkPitchLine(left + pitchW, top, left + pitchW, bottom, null, canvas);

        // Halfway Line
        double midY = (top + bottom) / 2;
        MkPitchLine(left, midY, left + pitchW, midY, null, canvas);

        // Centre Circle
        double circR = pitchW * 0.13;
        // The radius is 13% of pitch width. Canvas positions set the top-left corner, so the
        // radius is subtracted to centre the circle on the halfway line.
        var circle = new Ellipse { Width = circR * 2, Height = circR * 2, Stroke = zoneDim, StrokeThickness = 0.7, Fill = Brushes.Transparent };
        canvas.Children.Add(circle);
        Canvas.SetLeft(circle, left + pitchW / 2 - circR);
        Canvas.SetTop(circle, midY - circR);

        // Top Box
        double boxW = pitchW * 0.50;
        // The penalty box is half the pitch width and 18% of its length; boxL centres it
        // horizontally.
        double boxH = (bottom - top) * 0.18;
        double boxL = left + (pitchW - boxW) / 2;
        MkPitchLine(boxL,        top, boxL,        top + boxH, null, canvas);
        MkPitchLine(boxL + boxW, top, boxL + boxW, top + boxH, null, canvas);
        MkPitchLine(boxL, top + boxH, boxL + boxW, top + boxH, null, canvas);
        // 6-Yard Top
        double sixW = pitchW * 0.22;
        // The six-yard box is 22% of pitch width and 38% of the penalty box depth, centred the
        // same way.
        double sixH = boxH * 0.38;
        double sixL = left + (pitchW - sixW) / 2;
        MkPitchLine(sixL,        top, sixL,        top + sixH, null, canvas);
        MkPitchLine(sixL + sixW, top, sixL + sixW, top + sixH, null, canvas);
        MkPitchLine(sixL, top + sixH, sixL + sixW, top + sixH, null, canvas);

        // Bottom Box
        MkPitchLine(boxL,        bottom - boxH, boxL,        bottom, null, canvas);
        MkPitchLine(boxL + boxW, bottom - boxH, boxL + boxW, bottom, null, canvas);
        MkPitchLine(boxL, bottom - boxH, boxL + boxW, bottom - boxH, null, canvas);
        // 6-Yard Bottom
        MkPitchLine(sixL,        bottom - sixH, sixL,        bottom, null, canvas);
        MkPitchLine(sixL + sixW, bottom - sixH, sixL + sixW, bottom, null, canvas);
        MkPitchLine(sixL, bottom - sixH, sixL + sixW, bottom - sixH, null, canvas);

        // Heat Zone Grid (4x5)
        double cellW = pitchW / ShotMapCols;
        // These cell sizes match CountUnifiedZones, 4 columns by 5 rows, so zones[gy, gx] is drawn
        // at left + gx * cellW and top + gy * cellH.
        double cellH = (bottom - top) / ShotMapRows;

        // Only interior boundaries are drawn, 3 vertical and 4 horizontal lines, because the outer
        // edges are already the touch and goal lines.
        for (int gx = 1; gx < ShotMapCols; gx++)
            MkPitchLine(left + gx * cellW, top, left + gx * cellW, bottom, fillLines, canvas);
        for (int gy = 1; gy < ShotMapRows; gy++)
            MkPitchLine(left, top + gy * cellH, left + pitchW, top + gy * cellH, fillLines, canvas);

        // Heat Map Fill & Labels
        for (int gy = 0; gy < ShotMapRows; gy++)
        {
            for (int gx = 0; gx < ShotMapCols; gx++)
            {
                int count = zones[gy, gx];
                // The total > 0 check avoids division by zero; when total is 0 every cell is empty
                // anyway.
                double pct = total > 0 ? (double)count / total : 0;
                // Empty cells get a faint alpha of 18, and occupied cells range from 55 to 240 by
                // share. For 3 of 12 events, pct is 0.25, so 55 + 46.25 gives alpha 101; a cell
                // holding every event gets 240.
                byte alpha = (byte)(count > 0 ? 55 + pct * 185 : 18);

                double px = left + gx * cellW;
                double py = top  + gy * cellH;

                var rect = new Rectangle
                {
                    Width = cellW, Height = cellH,
                    Fill = new SolidColorBrush(Color.FromArgb(alpha, baseColor.R, baseColor.G, baseColor.B)),
                    Stroke = Brushes.Transparent, StrokeThickness = 0
                };
                canvas.Children.Add(rect);
                Canvas.SetLeft(rect, px);
                Canvas.SetTop(rect, py);

                if (count > 0)
                {
                    // The label shows the count over the share rounded to a whole percent (3 and
                    // 25% for the example above), formatted with the current culture.
                    var tb = new TextBlock
                    {
                        Text = $"{count}\n{pct:P0}",
                        Foreground = Brushes.White,
                        FontSize = 7.5, FontWeight = FontWeights.Bold,
                        Width = cellW,
                        TextAlignment = TextAlignment.Center,
                        TextWrapping = TextWrapping.Wrap,
                    };
                    canvas.Children.Add(tb);
                    Canvas.SetLeft(tb, px);
                    // Subtracting 9 from the cell's vertical centre roughly centres the two lines
                    // of 7.5-point text.
                    Canvas.SetTop(tb, py + cellH / 2 - 9);
                }
            }
        }
    }

    // ═════════════════════════════════════════════════════════════════════════
    // TOP SCORERS SORT
    // ═════════════════════════════════════════════════════════════════════════
    /// <summary>Re-applies column sort on cached scorer rows without re-querying DB.</summary>
    private void ApplyScorerSort()
    {
        // _cachedScorerRows must be filled before this runs; the LINQ call would throw on null.
        // Any key other than the three named ones uses the weighted score Goals × 3 + Assists × 2
        // + KeyPasses, so 2 goals, 1 assist and 4 key passes give 6 + 2 + 4 = 12.
        // OrderByDescending is stable, so tied rows keep their cached order.
        IEnumerable<ScorerStatRow> sorted = _scorerSort switch
        {
            "Goals"    => _cachedScorerRows!.OrderByDescending(r => r.Goals),
            "Assists"  => _cachedScorerRows!.OrderByDescending(r => r.Assists),
            "KeyPasses"=> _cachedScorerRows!.OrderByDescending(r => r.KeyPasses),
            _          => _cachedScorerRows!.OrderByDescending(r => r.Goals * 3 + r.Assists * 2 + r.KeyPasses)
        };

        // Only the first 15 rows of the chosen order are shown.
        lstStatTopScorers.ItemsSource = sorted.Take(15).ToList();

        // Highlight active sort button
        foreach (var (key, btn) in new[] { ("Goals", btnSortGoals), ("Assists", btnSortAssists), ("KeyPasses", btnSortKeyPasses) })
        {
            if (btn == null) continue;
            // The key "Default" lights the Goals button, and a key that matches no button leaves
            // all three unlit.
            bool active = _scorerSort == key || (_scorerSort == "Default" && key == "Goals");
            btn.Background  = new SolidColorBrush(active
                ? Color.FromRgb(0x29, 0x80, 0xB9)
                : Color.FromRgb(0xEC, 0xF0, 0xF1));
            btn.Foreground  = active ? Brushes.White : new SolidColorBrush(Color.FromRgb(0x55, 0x55, 0x55));
            btn.FontWeight  = active ? FontWeights.Bold : FontWeights.Normal;
        }
    }

    // ═════════════════════════════════════════════════════════════════════════
    // EXCEL EXPORT: MATCH LOG
    // ═════════════════════════════════════════════════════════════════════════
    private void BtnExportMatchLog_Click(object sender, RoutedEventArgs e)
    {
        // Only finished matches are exported, oldest first, and their count is reported when the
        // export finishes.
        var filteredMatches = GetFilteredMatchesBySeason()
            .Where(m => m.IsFinished)
            .OrderBy(m => m.MatchDate)
            .ToList();

        // "Team" is used in the file name when there is no active season or its team name is null.
        string teamName = GetActiveSeason()?.TeamName ?? "Team";

        var dlg = new SaveFileDialog
        {
            Title      = "Export Match Log to Excel",
            Filter     = "Excel Workbook|*.xlsx",
            FileName   = $"{teamName}_MatchLog_{DateTime.Today:yyyy-MM-dd}.xlsx",
            DefaultExt = ".xlsx",
        };
        // ShowDialog returns a nullable bool; cancelling or closing the dialog returns without
        // writing anything.
        if (dlg.ShowDialog() != true) return;

        try
        {
            // The using declaration disposes the workbook at the end of the try block, after
            // SaveAs.
            using var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add("Match Log");

            // Headers
            var headers = new[] { "Date", "Opponent", "Type", "Goals F",
                                  "Goals A", "Result", "Goals", "Assists", "Yellow", "Red", "Clean Sheet" };
            for (int c = 0; c < headers.Length; c++)
            {
                // ClosedXML cells are 1-based, so header c goes to column c + 1 of row 1.
                var cell = ws.Cell(1, c + 1);
                cell.Value = headers[c];
                cell.Style.Font.Bold = true;
                cell.Style.Fill.BackgroundColor = XLColor.FromHtml("#1A252F");
                cell.Style.Font.FontColor = XLColor.White;
                cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }

            int row = 2;
            foreach (var m in filteredMatches)
            {
                // A null Events list is replaced on the match object itself, not just for this
                // loop.
                m.Events ??= new List<MatchEvent>();

                bool isWin  = m.GoalsFor  > m.GoalsAgainst;
                bool isDraw = m.GoalsFor == m.GoalsAgainst;
                // The result comes from the stored score, not from counting goal events.
                string result = isWin ? "W" : isDraw ? "D" : "L";

                // These comparisons are exact and case-sensitive, unlike the heat-map counts. Goals
                // count ours only, not the "Opponent" goal events. A card is classed by the text
                // before the name (up to the first ':'), so a second yellow, holding both "Yellow"
                // and "Red", counts in both columns.
                int goals  = m.Events.Count(ev => ev.EventType == "Goal" && ev.Details != "Opponent");
                int assists = m.Events.Count(ev => ev.EventType == "Assist");
                int yellows = m.Events.Count(ev => ev.EventType == "Card" && (ev.Details ?? "").Split(':')[0].Contains("Yellow", StringComparison.OrdinalIgnoreCase));
                int reds    = m.Events.Count(ev => ev.EventType == "Card" && (ev.Details ?? "").Split(':')[0].Contains("Red",    StringComparison.OrdinalIgnoreCase));
                bool cleanSheet = m.GoalsAgainst == 0;

                // The date is written as text in day/month/year form, not as an Excel date value.
                ws.Cell(row, 1).Value = m.MatchDate.ToString("dd/MM/yyyy");
                ws.Cell(row, 2).Value = m.Opponent;
                ws.Cell(row, 3).Value = m.Type.ToString();
                ws.Cell(row, 4).Value = m.GoalsFor;
                ws.Cell(row, 5).Value = m.GoalsAgainst;
                ws.Cell(row, 6).Value = result;
                ws.Cell(row, 7).Value = goals;
                ws.Cell(row, 8).Value = assists;
                ws.Cell(row, 9).Value = yellows;
                ws.Cell(row, 10).Value = reds;
                ws.Cell(row, 11).Value = cleanSheet ? "✓" : "";

                var rc = ws.Cell(row, 6);
                // The result cell is tinted green for a win, pale yellow for a draw and pale red
                // for a loss.
                rc.Style.Fill.BackgroundColor = isWin  ? XLColor.FromHtml("#D5F5E3")
                                              : isDraw ? XLColor.FromHtml("#FEF9E7")
                                              :          XLColor.FromHtml("#FDEDEC");
                rc.Style.Font.Bold = true;

                // Data starts at row 2, so rows 3, 5, 7 and so on get the grey stripe. Column 6 is
                // skipped so its result tint is kept.
                if (row % 2 == 1)
                    for (int c = 1; c <= 11; c++) if (c != 6)
                        ws.Cell(row, c).Style.Fill.BackgroundColor = XLColor.FromHtml("#F8F9FA");

                row++;
            }

            ws.Column(1).Width = 14; ws.Column(2).Width = 20; ws.Column(3).Width = 12;
            for (int c = 4; c <= 11; c++) ws.Column(c).Width = 11;
            // Freezing row 1 keeps the header visible while scrolling.
            ws.SheetView.FreezeRows(1);

            // Failures while building or saving the workbook, such as a file open in another
            // program, are caught below and shown in a message instead of crashing.
            wb.SaveAs(dlg.FileName);
            MessageBox.Show($"Exported {filteredMatches.Count} matches!{Environment.NewLine}{dlg.FileName}",
                "Export Complete", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Export failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // ═════════════════════════════════════════════════════════════════════════
    // STAT MATCH LOG: DOUBLE-CLICK DRILLDOWN
    // ═════════════════════════════════════════════════════════════════════════
    private void LstStatMatchLog_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // A double-click with no selected row does nothing.
        if (lstStatMatchLog.SelectedItem == null) return;

        var item      = lstStatMatchLog.SelectedItem;
        // The row's fields are read by property name through reflection. A missing property gives
        // DateTime.MinValue or an empty string, which then matches no match, so the handler
        // returns.
        var matchDate = item.GetType().GetProperty("MatchDate")?.GetValue(item) is DateTime dt ? dt : DateTime.MinValue;
        string opponent    = item.GetType().GetProperty("Opponent")?.GetValue(item)?.ToString() ?? "";
        string resultDisplay = item.GetType().GetProperty("ResultDisplay")?.GetValue(item)?.ToString() ?? "";

        // The match is found by exact opponent name and calendar date. If two finished matches
        // share both, the first one wins.
        var match = GetFilteredMatchesBySeason()
            .FirstOrDefault(m => m.IsFinished && m.Opponent == opponent && m.MatchDate.Date == matchDate.Date);
        if (match == null) return;

        match.Events ??= new List<MatchEvent>();

        var filterPlayer = cmbStatPlayer.SelectedItem as Player;
        // The player entry whose FirstName is "— All" stands for no filter.
        if (filterPlayer?.FirstName == "— All") filterPlayer = null;

        var sb = new System.Text.StringBuilder();
        sb.AppendLine($"📅  {match.MatchDate:dd MMMM yyyy}");
        sb.AppendLine($"vs  {match.Opponent}  |  {match.Type}");
        sb.AppendLine($"Result:  {resultDisplay}");
        sb.AppendLine();

        if (filterPlayer != null)
        {
            sb.AppendLine($"── {filterPlayer.DisplayName} ──");
            // The minutes shown are fixed labels and do not depend on events. Starters are checked
            // first, so a player in both lists shows as started.
            bool started = match.StartingLineupIds?.Contains(filterPlayer.Id) ?? false;
            bool subbed  = match.SubstitutesIds?.Contains(filterPlayer.Id)    ?? false;
            sb.AppendLine(started ? "Started (90 min)"
                        : subbed  ? "Substitute (45 min)" : "Did not play");
            sb.AppendLine();
            var pEvs = match.Events.Where(ev => ev.PlayerId == filterPlayer.Id).ToList();
            if (pEvs.Any())
            {
                sb.AppendLine("Events:");
                foreach (var ev in Enumerable.Reverse(pEvs))
                    sb.AppendLine($"  {ev.Minute} — {ev.EventType}  {ev.Details}");
            }
            else sb.AppendLine("No individual events.");
        }
        else
        {
            var goals   = match.Events.Where(ev => ev.EventType == "Goal").ToList();
            var assists = match.Events.Where(ev => ev.EventType == "Assist").ToList();
            var cards   = match.Events.Where(ev => ev.EventType == "Card").ToList();

            if (goals.Any())
            {
                sb.AppendLine("⚽ Goals:");
                foreach (var ev in Enumerable.Reverse(goals))
                {
                    var scorer = Players.FirstOrDefault(pl => pl.Id == ev.PlayerId);
                    // The name falls back from Nickname (when empty) to LastName; without a known
                    // scorer, to the event's Details, then to "Opponent".
                    string name = scorer != null
                        ? (string.IsNullOrEmpty(scorer.Nickname) ? scorer.LastName : scorer.Nickname)
                        : ev.Details ?? "Opponent";
                    sb.AppendLine($"  {ev.Minute} — {name}");
                }
                sb.AppendLine();
            }
            if (cards.Any())
            {
                sb.AppendLine("🟨 Cards:");
                foreach (var ev in Enumerable.Reverse(cards))
                    sb.AppendLine($"  {ev.Minute} — {ev.Details}");
                sb.AppendLine();
            }
            // Everything that is not a goal, assist or card is listed here, so assist events never
            // appear in the all-players view.
            var others = match.Events.Where(ev => ev.EventType != "Goal" && ev.EventType != "Assist" && ev.EventType != "Card").Reverse().ToList();
            if (others.Any())
            {
                sb.AppendLine("Other events:");
                foreach (var ev in others)
                    sb.AppendLine($"  {ev.Minute} — {ev.EventType}: {ev.Details}");
            }
        }

        // The popup's own buttons decide the export. Yes passes the same player filter on, and
        // null there means the whole match.
        var result = MessageBox.Show(
            sb.ToString() + Environment.NewLine + Environment.NewLine + "Export this match to Excel?",
            $"Match Details — {match.Opponent}",
            MessageBoxButton.YesNo, MessageBoxImage.None);
        if (result == MessageBoxResult.Yes) ExportSingleMatch(match, filterPlayer);
    }
}
