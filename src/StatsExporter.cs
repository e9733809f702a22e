/*
 * Turns lists of players, training sessions, matches and test records into an .xlsx workbook saved
 * where the user picks. Export is the only entry point: it opens a save dialog, creates one
 * workbook, and then builds either a single player summary sheet or the squad-wide Training,
 * Matches and per-test sheets. In both cases it finishes with a Shot Map sheet. The builders share
 * no state: each gets the workbook and adds its own worksheet, using StyleHeader, RatingColor,
 * LightenHex and ParseDate for common formatting and date ordering. Players are matched to match
 * events and test records by Id, but to training entries by nickname or last name.
 */
using System;
using ClosedXML.Excel;
using FootballBoardV1.Models;
using System.Collections.Generic;
using System.Linq;

namespace FootballBoardV1
{
    /// <summary>
    /// Holds no fields, so every call works only on the lists passed in and the workbook created
    /// inside Export.
    /// </summary>
    public static class StatsExporter
    {
        /// <summary>
        /// Passing a playerFilter switches to single-player mode, which skips the Training, Matches
        /// and test sheets and restricts the shot map to that player's events.
        /// </summary>
        public static void Export(List<Player> players, List<TrainingSessionSave> trainings,
            List<Match> matches, List<PlayerTestRecord> testRecords,
            string teamName, Player? playerFilter = null)
        {
            // An empty nickname falls back to the last name here; the file name becomes
            // teamName_Stats_Nick_ followed by today's date as yyyy-MM-dd, or has no player part
            // for a squad export.
            string suffix = playerFilter != null ? $"_{(string.IsNullOrEmpty(playerFilter.Nickname) ? playerFilter.LastName : playerFilter.Nickname)}" : "";
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title      = "Export Stats to Excel",
                Filter     = "Excel Workbook|*.xlsx",
                FileName   = $"{teamName}_Stats{suffix}_{System.DateTime.Today:yyyy-MM-dd}.xlsx",
                DefaultExt = ".xlsx"
            };
            // ShowDialog returns a nullable bool, so cancelling or closing the dialog (false or
            // null) ends the export before any workbook is built.
            if (dlg.ShowDialog() != true) return;

            // Any exception from building or saving, such as a file still open in Excel, is caught
            // below and reported in a message box instead of propagating to the caller.
            try
            {
                // The using declaration disposes the workbook when the try block ends, after
                // SaveAs has written it.
                using var wb = new ClosedXML.Excel.XLWorkbook();

                if (playerFilter != null)
                    BuildPlayerSheet(wb, playerFilter, trainings, matches, testRecords);
                else
                {
                    BuildTrainingSheet(wb, players, trainings);
                    BuildMatchesSheet(wb, players, matches);
                    BuildTestSheets(wb, players, testRecords);
                }

                // Runs in both modes and after the other builders, so the Shot Map is always the
                // last sheet; it adds nothing when no finished match has zone data.
                BuildShotMapSheet(wb, matches, players, playerFilter);

                wb.SaveAs(dlg.FileName);
                System.Windows.MessageBox.Show(
                    $"Exported successfully!\n{dlg.FileName}", "Export Complete",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(
                    $"Export failed: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        // ── Per-player sheet ──────────────────────────────────────────────────────
        static void BuildPlayerSheet(ClosedXML.Excel.IXLWorkbook wb, Player player,
            List<TrainingSessionSave> trainings, List<Match> matches, List<PlayerTestRecord> testRecords)
        {
            // nick is the key used to find this player in training sessions, which list players by
            // name rather than by Id.
            var ws = wb.Worksheets.Add("Player Summary");
            string nick = string.IsNullOrEmpty(player.Nickname) ? player.LastName : player.Nickname;

            // Header
            ws.Cell(1,1).Value = $"#{player.JerseyNumber}  {player.DisplayName}";
            ws.Cell(1,1).Style.Font.Bold = true;
            ws.Cell(1,1).Style.Font.FontSize = 16;
            ws.Cell(1,1).Style.Fill.BackgroundColor = XLColor.FromHtml("#1A252F");
            ws.Cell(1,1).Style.Font.FontColor = XLColor.White;
            // The title is merged across the eight match columns, which are the widest section of
            // this sheet.
            ws.Range(1,1,1,8).Merge();
            ws.Row(1).Height = 30;

            // Match stats
            ws.Cell(3,1).Value = "MATCH STATS";
            StyleHeader(ws.Cell(3,1));
            ws.Range(3,1,3,8).Merge();

            string[] mh = { "Date","Opponent","Type","Result","Role","Goals","Assists","Key Pass" };
            for (int c = 0; c < mh.Length; c++)
            { ws.Cell(4, c+1).Value = mh[c]; StyleHeader(ws.Cell(4, c+1)); }

            // All finished matches are taken in date order; the loop below keeps only those where
            // the player is in the starting lineup or among the substitutes.
            var playerMatches = matches.Where(m => m.IsFinished).OrderBy(m => m.MatchDate).ToList();
            int matchRow = 5;
            int totalGoals=0, totalAssists=0, totalKeyPass=0, played=0;
            foreach (var m in playerMatches)
            {
                // Null lineup lists count as "not listed" rather than throwing.
                bool inStart = m.StartingLineupIds?.Contains(player.Id) ?? false;
                bool inSub   = m.SubstitutesIds?.Contains(player.Id) ?? false;
                if (!inStart && !inSub) continue;

                // Assigns an empty list to the match itself when Events is null, so the caller's
                // Match objects are changed by the export.
                m.Events ??= new();
                int goals   = m.Events.Count(e => e.EventType == "Goal"     && e.PlayerId == player.Id);
                int assists = m.Events.Count(e => e.EventType == "Assist"   && e.PlayerId == player.Id);
                int keyPass = m.Events.Count(e => e.EventType == "Key Pass" && e.PlayerId == player.Id);
                // played counts matches the player was listed for, whether or not they scored or
                // assisted.
                totalGoals+=goals; totalAssists+=assists; totalKeyPass+=keyPass; played++;

                ws.Cell(matchRow,1).Value = m.MatchDate.ToString("dd/MM/yyyy");
                ws.Cell(matchRow,2).Value = m.Opponent;
                ws.Cell(matchRow,3).Value = m.Type.ToString();
                ws.Cell(matchRow,4).Value = $"{m.GoalsFor} – {m.GoalsAgainst}";
                ws.Cell(matchRow,5).Value = inStart ? "Start" : "Sub";
                // Zero counts are shown as a dash, but the totals row below still writes numeric
                // zeros.
                if (goals>0)   ws.Cell(matchRow,6).Value = goals;   else ws.Cell(matchRow,6).Value = "—";
                if (assists>0) ws.Cell(matchRow,7).Value = assists; else ws.Cell(matchRow,7).Value = "—";
                if (keyPass>0) ws.Cell(matchRow,8).Value = keyPass; else ws.Cell(matchRow,8).Value = "—";
                if (goals>0)   ws.Cell(matchRow,6).Style.Fill.BackgroundColor = XLColor.FromHtml("#D5F5E3");
                if (assists>0) ws.Cell(matchRow,7).Style.Fill.BackgroundColor = XLColor.FromHtml("#D6EAF8");
                // Stripes every second data row: the first match on row 5 stays plain, the one on
                // row 6 is filled, and so on. Only cells with no fill yet take it, so the goal and
                // assist colors stay visible.
                if ((matchRow - 5) % 2 == 1)
                    for (int c=1;c<=8;c++) if (ws.Cell(matchRow,c).Style.Fill.PatternType == XLFillPatternValues.None)
                        ws.Cell(matchRow,c).Style.Fill.BackgroundColor = XLColor.FromHtml("#F8F9FA");
                matchRow++;
            }
            // The totals row goes directly under the last match; with no matches it lands on row 5
            // and shows 0 matches.
            ws.Cell(matchRow,1).Value = "TOTAL";
            ws.Cell(matchRow,1).Style.Font.Bold = true;
            ws.Cell(matchRow,5).Value = $"{played} matches";
            ws.Cell(matchRow,6).Value = totalGoals;
            ws.Cell(matchRow,7).Value = totalAssists;
            ws.Cell(matchRow,8).Value = totalKeyPass;
            for (int c=1;c<=8;c++)
            {
                ws.Cell(matchRow,c).Style.Font.Bold = true;
                ws.Cell(matchRow,c).Style.Fill.BackgroundColor = XLColor.FromHtml("#1A252F");
                ws.Cell(matchRow,c).Style.Font.FontColor = XLColor.White;
            }
            // Skips one row so that a blank line separates the match section from the training
            // section.
            matchRow += 2;

            // Training attendance
            ws.Cell(matchRow,1).Value = "TRAINING STATS";
            StyleHeader(ws.Cell(matchRow,1));
            ws.Range(matchRow,1,matchRow,8).Merge();
            matchRow++;

            string[] th = { "Date","Type","Attended","Rating","Comment" };
            for (int c=0;c<th.Length;c++)
            { ws.Cell(matchRow,c+1).Value = th[c]; StyleHeader(ws.Cell(matchRow,c+1)); }
            matchRow++;

            int trained=0, attended=0;
            double ratingSum=0; int ratingCount=0;
            // Sessions are ordered by their date string parsed with ParseDate; unparseable dates
            // become DateTime.MinValue and sort first.
            var sortedTr = trainings.OrderBy(t => ParseDate(t.Date)).ToList();
            foreach (var session in sortedTr)
            {
                // Takes the first attendee entry whose name equals nick ignoring case; sessions
                // without this player are left out of the table and out of the attendance count.
                var att = session.Players?.FirstOrDefault(pl => pl.Name.Equals(nick, System.StringComparison.OrdinalIgnoreCase));
                if (att == null) continue;
                trained++;
                ws.Cell(matchRow,1).Value = session.Date;
                ws.Cell(matchRow,2).Value = session.SessionType;
                ws.Cell(matchRow,3).Value = att.Attended ? "✓" : "No";
                ws.Cell(matchRow,3).Style.Font.FontColor = att.Attended ? XLColor.FromHtml("#27AE60") : XLColor.Red;
                if (att.Attended)
                {
                    attended++;
                    // A rating of 0 or below is treated as "not rated", so it is neither shown nor
                    // averaged.
                    if (att.Rating>0)
                    {
                        ws.Cell(matchRow,4).Value = att.Rating;
                        ratingSum+=att.Rating; ratingCount++;
                        ws.Cell(matchRow,4).Style.Fill.BackgroundColor = RatingColor(att.Rating);
                    }
                }
                if (!string.IsNullOrEmpty(att.Comment)) ws.Cell(matchRow,5).Value = att.Comment;
                // The stripe here is chosen by the absolute row number and is applied only to
                // cells that still have no fill, so rating colors stay visible.
                if (matchRow%2==0)
                    for (int c=1;c<=5;c++) if (ws.Cell(matchRow,c).Style.Fill.PatternType == XLFillPatternValues.None)
                        ws.Cell(matchRow,c).Style.Fill.BackgroundColor = XLColor.FromHtml("#F8F9FA");
                matchRow++;
            }
            // Attendance is sessions attended over sessions the player appears in: listed in 10,
            // attended 8, gives 8/10.
            ws.Cell(matchRow,1).Value = $"Attendance: {attended}/{trained}";
            ws.Cell(matchRow,1).Style.Font.Bold = true;
            if (ratingCount>0)
            {
                // The mean is rounded to one decimal: ratings 7, 8 and 8 give 7.666…, shown as
                // 7.7.
                ws.Cell(matchRow,4).Value = System.Math.Round(ratingSum/ratingCount,1);
                ws.Cell(matchRow,4).Style.Font.Bold = true;
            }
            matchRow += 2;

            // Tests
            var pTests = testRecords.Where(r => r.PlayerId == player.Id).ToList();
            // The test section is written only when the player has at least one record; otherwise
            // the sheet ends after the training totals.
            if (pTests.Any())
            {
                ws.Cell(matchRow,1).Value = "TEST RECORDS";
                StyleHeader(ws.Cell(matchRow,1));
                ws.Range(matchRow,1,matchRow,8).Merge();
                matchRow++;
                ws.Cell(matchRow,1).Value="Test"; ws.Cell(matchRow,2).Value="Best";
                ws.Cell(matchRow,3).Value="Latest"; ws.Cell(matchRow,4).Value="Unit";
                for (int c=1;c<=4;c++) StyleHeader(ws.Cell(matchRow,c));
                matchRow++;
                foreach (var r in pTests.OrderBy(r => r.DisplayName))
                {
                    // Records with no results are skipped, which keeps Min, Max and Last below
                    // from throwing on an empty list.
                    if (!r.Results.Any()) continue;
                    // LowerIsBetter picks the direction: with times 12.4, 11.9 and 12.1, best is
                    // 11.9; for a higher-is-better test with 30, 34 and 32, best is 34.
                    double best   = r.LowerIsBetter ? r.Results.Min(x=>x.Value) : r.Results.Max(x=>x.Value);
                    // Latest is the last result in list order, not the one with the newest date.
                    double latest = r.Results.Last().Value;
                    ws.Cell(matchRow,1).Value = r.DisplayName;
                    ws.Cell(matchRow,2).Value = best;    ws.Cell(matchRow,2).Style.Fill.BackgroundColor = XLColor.FromHtml("#D5F5E3");
                    ws.Cell(matchRow,3).Value = latest;  ws.Cell(matchRow,3).Style.Fill.BackgroundColor = XLColor.FromHtml("#D6EAF8");
                    ws.Cell(matchRow,4).Value = r.Unit;
                    if (matchRow%2==0) ws.Cell(matchRow,1).Style.Fill.BackgroundColor = XLColor.FromHtml("#F8F9FA");
                    matchRow++;
                }
            }

            ws.Column(1).Width=16; ws.Column(2).Width=22;
            for (int c=3;c<=8;c++) ws.Column(c).Width=13;
            // Freezing four rows keeps the player banner, the match section title and the match
            // column headers visible while scrolling.
            ws.SheetView.FreezeRows(4);
        }

        // ── Training sheet ────────────────────────────────────────────────────────
        static void BuildTrainingSheet(ClosedXML.Excel.IXLWorkbook wb, List<Player> players, List<TrainingSessionSave> trainings)
        {
            // Builds a matrix with one row per player in jersey order, one column per session in
            // date order, and a final average column.
            var ws = wb.Worksheets.Add("Training");
            var sortedTrainings = trainings.OrderBy(t => ParseDate(t.Date)).ToList();
            var sortedPlayers = players.OrderBy(p => p.JerseyNumber).ToList();

            ws.Cell(1,1).Value = "Player";
            StyleHeader(ws.Cell(1,1));

            for (int i=0;i<sortedTrainings.Count;i++)
            {
                var s = sortedTrainings[i];
                var h = ws.Cell(1, i+2);
                // Each session header shows the date and session type on two lines, which relies
                // on WrapText and the taller first row set at the end.
                h.Value = s.Date+"\n"+s.SessionType;
                h.Style.Alignment.WrapText=true;
                h.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                StyleHeader(h);
            }
            // Sessions fill columns 2 to Count+1, so the average sits right after them; with 3
            // sessions that is column 5, and with none it is column 2.
            int avgCol = sortedTrainings.Count+2;
            var avgH = ws.Cell(1,avgCol);
            avgH.Value = "Avg Rating";
            StyleHeader(avgH);
            avgH.Style.Fill.BackgroundColor = XLColor.FromHtml("#FEF9E7");
            avgH.Style.Font.FontColor = XLColor.FromHtml("#9A7D0A");

            for (int pi=0;pi<sortedPlayers.Count;pi++)
            {
                var p = sortedPlayers[pi];
                int row = pi+2;
                string nick = string.IsNullOrEmpty(p.Nickname) ? p.LastName : p.Nickname;
                ws.Cell(row,1).Value = $"#{p.JerseyNumber} {p.DisplayName}";
                ws.Cell(row,1).Style.Font.Bold = true;
                var ratings = new List<int>();
                for (int ti=0;ti<sortedTrainings.Count;ti++)
                {
                    var s = sortedTrainings[ti];
                    var cell = ws.Cell(row, ti+2);
                    cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    // As on the player sheet, the attendance entry is found by case-insensitive
                    // name, using the nickname or, when that is empty, the last name.
                    var att = s.Players?.FirstOrDefault(pl => pl.Name.Equals(nick, System.StringComparison.OrdinalIgnoreCase));
                    // Four outcomes: not listed gives a dash, listed but absent gives "No",
                    // attended with a positive rating gives the number (which is also averaged),
                    // and attended without a rating gives a check mark.
                    if (att==null) { cell.Value="—"; cell.Style.Font.FontColor=XLColor.LightGray; }
                    else if (!att.Attended) { cell.Value="No"; cell.Style.Font.FontColor=XLColor.Red; }
                    else if (att.Rating>0) { cell.Value=att.Rating; ratings.Add(att.Rating); cell.Style.Fill.BackgroundColor=RatingColor(att.Rating); }
                    else { cell.Value="✓"; cell.Style.Font.FontColor=XLColor.FromHtml("#27AE60"); }
                }
                var avgCell = ws.Cell(row,avgCol);
                if (ratings.Any())
                {
                    // Rounds half away from zero to a whole rating so that RatingColor can color
                    // it: ratings 7 and 8 average 7.5 and show as 8.
                    int avg=(int)System.Math.Round(ratings.Average(),System.MidpointRounding.AwayFromZero);
                    avgCell.Value=avg; avgCell.Style.Font.Bold=true; avgCell.Style.Fill.BackgroundColor=RatingColor(avg);
                }
                else { avgCell.Value="—"; avgCell.Style.Font.FontColor=XLColor.LightGray; }
                avgCell.Style.Alignment.Horizontal=XLAlignmentHorizontalValues.Center;
                // Every second player row gets the stripe fill across the name, session and
                // average columns, in the cells that have no rating color.
                if (pi%2==1) foreach (var c in ws.Row(row).Cells(1,avgCol).Where(x=>x.Style.Fill.PatternType==XLFillPatternValues.None)) c.Style.Fill.BackgroundColor=XLColor.FromHtml("#F8F9FA");
            }
            ws.Column(1).Width=28;
            for (int c=2;c<=avgCol;c++) ws.Column(c).Width=14;
            ws.Row(1).Height=36;
            // Freezing the first row and column keeps session headers and player names in view on
            // wide sheets.
            ws.SheetView.FreezeRows(1); ws.SheetView.FreezeColumns(1);
        }

        // ── Matches sheet ─────────────────────────────────────────────────────────
        static void BuildMatchesSheet(ClosedXML.Excel.IXLWorkbook wb, List<Player> players, List<FootballBoardV1.Models.Match> matches)
        {
            var ws = wb.Worksheets.Add("Matches");
            // Only finished matches are included, in date order, giving one column per match.
            var sortedM = matches.Where(m=>m.IsFinished).OrderBy(m => m.MatchDate).ToList();
            var sortedP = players.OrderBy(p => p.JerseyNumber).ToList();

            ws.Cell(1,1).Value = "Player";
            StyleHeader(ws.Cell(1,1));
            for (int i=0;i<sortedM.Count;i++)
            {
                var m = sortedM[i];
                var h = ws.Cell(1,i+2);
                // Produces a three-line header such as "14/03", "vs Opponent" and "2-1" from the
                // match date, opponent and score.
                h.Value = $"{m.MatchDate:dd/MM}\nvs {m.Opponent}\n{m.GoalsFor}-{m.GoalsAgainst}";
                h.Style.Alignment.WrapText=true;
                h.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                StyleHeader(h);
            }
            // With N matches, the match columns run from 2 to N+1, followed by the goals, assists
            // and minutes totals at N+2, N+3 and N+4.
            int goalCol   = sortedM.Count+2;
            int assistCol = sortedM.Count+3;
            int minuteCol = sortedM.Count+4;
            // Each tuple gives a total column its label plus its own fill and font color, which
            // override the ones StyleHeader sets.
            foreach (var (col, label, bg, fg) in new[]{
                (goalCol,  "Goals",   "#EAFAF1", "#1E8449"),
                (assistCol,"Assists", "#EAF4FB", "#1A5276"),
                (minuteCol,"Minutes", "#F5EEF8", "#6C3483") })
            {
                var h=ws.Cell(1,col); h.Value=label; StyleHeader(h);
                h.Style.Fill.BackgroundColor=XLColor.FromHtml(bg); h.Style.Font.FontColor=XLColor.FromHtml(fg);
            }

            for (int pi=0;pi<sortedP.Count;pi++)
            {
                var player = sortedP[pi];
                int row = pi+2;
                ws.Cell(row,1).Value = $"#{player.JerseyNumber} {player.DisplayName}";
                ws.Cell(row,1).Style.Font.Bold=true;
                int totalG=0, totalA=0, totalM=0;
                for (int mi=0;mi<sortedM.Count;mi++)
                {
                    var m = sortedM[mi];
                    var cell = ws.Cell(row, mi+2);
                    cell.Style.Alignment.Horizontal=XLAlignmentHorizontalValues.Center;
                    bool inStart = m.StartingLineupIds?.Contains(player.Id) ?? false;
                    bool inSub   = m.SubstitutesIds?.Contains(player.Id) ?? false;
                    // Assigns an empty list to the match's own Events property when it is null, so
                    // the Count calls below are not run on a null list.
                    m.Events ??= new();
                    if (!inStart && !inSub) { cell.Value="No"; cell.Style.Font.FontColor=XLColor.FromHtml("#BBBBBB"); }
                    else
                    {
                        // Minutes are not taken from events: a starter is credited 90 and a
                        // substitute 45 for every match they are listed in.
                        int mins = inStart ? 90 : 45;
                        int g=m.Events.Count(e=> e.EventType=="Goal"   && e.PlayerId==player.Id);
                        int a=m.Events.Count(e=> e.EventType=="Assist" && e.PlayerId==player.Id);
                        totalM+=mins; totalG+=g; totalA+=a;
                        // Builds a cell like "90' ⚽2 🅰1", leaving out the goal and assist parts
                        // when they are zero.
                        string val=$"{mins}'"; if(g>0)val+=$" ⚽{g}"; if(a>0)val+=$" 🅰{a}";
                        cell.Value=val; cell.Style.Fill.BackgroundColor=XLColor.FromHtml("#EAFAF1");
                    }
                }
                ws.Cell(row,goalCol).Value=totalG;
                ws.Cell(row,assistCol).Value=totalA;
                ws.Cell(row,minuteCol).Value=totalM;
                foreach (var (col, bg, fg) in new[]{
                    (goalCol,"#D5F5E3","#1E8449"), (assistCol,"#D6EAF8","#1A5276"), (minuteCol,"#E8DAEF","#6C3483") })
                { ws.Cell(row,col).Style.Font.Bold=true; ws.Cell(row,col).Style.Alignment.Horizontal=XLAlignmentHorizontalValues.Center;
                  ws.Cell(row,col).Style.Fill.BackgroundColor=XLColor.FromHtml(bg); ws.Cell(row,col).Style.Font.FontColor=XLColor.FromHtml(fg); }
                // The stripe on every second player spans from the name column to the minutes
                // column.
                if (pi%2==1) ws.Row(row).Cells(1,minuteCol).Style.Fill.BackgroundColor=XLColor.FromHtml("#F8F9FA");
            }
            ws.Column(1).Width=28;
            for (int c=2;c<=minuteCol;c++) ws.Column(c).Width=16;
            ws.Row(1).Height=42;
            ws.SheetView.FreezeRows(1); ws.SheetView.FreezeColumns(1);
        }

        // ── Test sheets ───────────────────────────────────────────────────────────
        static void BuildTestSheets(ClosedXML.Excel.IXLWorkbook wb, List<Player> players, List<PlayerTestRecord> testRecords)
        {
            // Groups records by test display name in alphabetical order, so each distinct test
            // gets its own sheet holding all players' results.
            var groups = testRecords.OrderBy(r=>r.DisplayName).GroupBy(r=>r.DisplayName).ToList();
            foreach (var group in groups)
            {
                // Excel sheet names cannot be longer than 31 characters or contain these
                // characters; the name is cut to 28 and each forbidden character is replaced by an
                // underscore. A name already taken gets a number after it, such as "Matches 2".
                string sheetName = group.Key.Length>28 ? group.Key[..28] : group.Key;
                foreach (char c in new[]{':','\\','/','?','*','[',']'}) sheetName=sheetName.Replace(c,'_');
                string baseName = sheetName;
                for (int n=2; wb.Worksheets.Contains(sheetName); n++) sheetName=$"{baseName} {n}";
                var ws = wb.Worksheets.Add(sheetName);

                // Columns are the distinct calendar days (time removed) on which any player in
                // this group has a result, in ascending order.
                var dates = group.SelectMany(r=>r.Results.Select(x=>x.Date.Date)).Distinct().OrderBy(d=>d).ToList();
                // The first record in the group sets the direction and unit for the whole sheet;
                // the defaults apply only if the group were empty.
                bool lowerBetter = group.FirstOrDefault()?.LowerIsBetter ?? true;
                string unit = group.FirstOrDefault()?.Unit ?? "";

                ws.Cell(1,1).Value=$"{group.Key} ({unit}) — {(lowerBetter?"lower is better":"higher is better")}";
                ws.Cell(1,1).Style.Font.Bold=true; ws.Cell(1,1).Style.Font.FontSize=13;
                ws.Cell(1,1).Style.Fill.BackgroundColor=XLColor.FromHtml("#1A252F"); ws.Cell(1,1).Style.Font.FontColor=XLColor.White;
                // The title spans the player column, one column per date, and the Best and Latest
                // columns.
                ws.Range(1,1,1,dates.Count+3).Merge();

                ws.Cell(2,1).Value="Player"; StyleHeader(ws.Cell(2,1));
                for (int i=0;i<dates.Count;i++)
                { var h=ws.Cell(2,i+2); h.Value=dates[i].ToString("dd/MM/yyyy"); StyleHeader(h); }

                int bestCol=dates.Count+2, latestCol=dates.Count+3;
                var bH=ws.Cell(2,bestCol); bH.Value="Best"; StyleHeader(bH);
                bH.Style.Fill.BackgroundColor=XLColor.FromHtml("#EAFAF1"); bH.Style.Font.FontColor=XLColor.FromHtml("#1E8449");
                var lH=ws.Cell(2,latestCol); lH.Value="Latest"; StyleHeader(lH);
                lH.Style.Fill.BackgroundColor=XLColor.FromHtml("#EAF4FB"); lH.Style.Font.FontColor=XLColor.FromHtml("#1A5276");

                var sortedP = players.OrderBy(p=>p.JerseyNumber).ToList();
                int row=3;
                foreach (var player in sortedP)
                {
                    var record = group.FirstOrDefault(r=>r.PlayerId==player.Id);
                    // Players with no record for this test, or with an empty result list, get no
                    // row, so the rows stay contiguous.
                    if (record==null||!record.Results.Any()) continue;
                    var nameCell=ws.Cell(row,1);
                    nameCell.Value=$"#{player.JerseyNumber} {player.DisplayName}";
                    nameCell.Style.Font.Bold=true;
                    foreach (var res in record.Results)
                    {
                        // Each result goes into the column of its calendar day; if a player has
                        // two results on the same day, the later one in the list overwrites the
                        // cell.
                        int dateIdx=dates.IndexOf(res.Date.Date);
                        if (dateIdx<0) continue;
                        var cell=ws.Cell(row,dateIdx+2);
                        cell.Value=res.Value;
                        cell.Style.Alignment.Horizontal=XLAlignmentHorizontalValues.Center;
                        cell.Style.Fill.BackgroundColor=XLColor.FromHtml("#EBF5FB");
                        cell.Style.Font.FontColor=XLColor.FromHtml("#1A252F");
                        // Result notes are attached as an Excel cell comment instead of taking up
                        // a column.
                        if (!string.IsNullOrEmpty(res.Notes)) cell.GetComment().AddText(res.Notes);
                    }
                    // Best and latest follow the same rules as on the player sheet: min or max
                    // depending on the direction, and the last result in list order.
                    double best  = lowerBetter ? record.Results.Min(r=>r.Value) : record.Results.Max(r=>r.Value);
                    double latest= record.Results.Last().Value;
                    IXLCell bestCell=ws.Cell(row,bestCol), latestCell=ws.Cell(row,latestCol);
                    bestCell.Value=best;   latestCell.Value=latest;
                    bestCell.Style.Font.Bold=true;   latestCell.Style.Font.Bold=true;
                    bestCell.Style.Alignment.Horizontal=XLAlignmentHorizontalValues.Center;
                    latestCell.Style.Alignment.Horizontal=XLAlignmentHorizontalValues.Center;
                    bestCell.Style.Fill.BackgroundColor=XLColor.FromHtml("#D5F5E3");    latestCell.Style.Fill.BackgroundColor=XLColor.FromHtml("#D6EAF8");
                    bestCell.Style.Font.FontColor=XLColor.FromHtml("#1E8449");           latestCell.Style.Font.FontColor=XLColor.FromHtml("#1A5276");
                    // The stripe is counted from the first player row, so the second, fourth and
                    // later players are filled in the cells that hold no result.
                    if ((row-3)%2==1) foreach (var c in ws.Row(row).Cells(1,latestCol).Where(x=>x.Style.Fill.PatternType==XLFillPatternValues.None)) c.Style.Fill.BackgroundColor=XLColor.FromHtml("#F8F9FA");
                    row++;
                }
                ws.Column(1).Width=28;
                for (int c=2;c<=latestCol;c++) ws.Column(c).Width=14;
                ws.Row(1).Height=24; ws.Row(2).Height=24;
                // Freezing two rows keeps both the title and the date headers visible.
                ws.SheetView.FreezeRows(2); ws.SheetView.FreezeColumns(1);
            }
        }

        // ── Shot Map sheet ───────────────────────────────────────────────────────
        static void BuildShotMapSheet(ClosedXML.Excel.IXLWorkbook wb,
            List<FootballBoardV1.Models.Match> matches, List<Player> players, Player? playerFilter)
        {
            // Gather all events with zone data
            var allEvents = matches.Where(m => m.IsFinished)
                .SelectMany(m => m.Events ?? new())
                .Where(e => e.ZoneX >= 0 && e.ZoneY >= 0)
                .ToList();

            // In single-player mode only that player's events are kept, matched by PlayerId.
            if (playerFilter != null)
                allEvents = allEvents.Where(e => e.PlayerId == playerFilter.Id).ToList();

            // With no zone data at all, no Shot Map sheet is added.
            if (!allEvents.Any()) return;

            var ws = wb.Worksheets.Add("Shot Map");

            // Header
            string title = playerFilter != null
                ? $"Shot Map — {playerFilter.DisplayName}"
                : "Shot Map — Full Team";
            ws.Cell(1,1).Value = title;
            ws.Cell(1,1).Style.Font.Bold = true;
            ws.Cell(1,1).Style.Font.FontSize = 14;
            ws.Cell(1,1).Style.Fill.BackgroundColor = XLColor.FromHtml("#1A252F");
            ws.Cell(1,1).Style.Font.FontColor = XLColor.White;
            // 22 columns cover the four 5-column blocks (20 columns) plus the row label column at
            // 21.
            ws.Range(1,1,1,22).Merge();
            ws.Row(1).Height = 28;

            // For each event type, build a 4-col by 5-row grid
            // Columns: 4 (25% wide each) → zones X 0–3
            // Rows: 5 (20% tall each) → zones Y 0–4
            // We'll place each event type in its own block side by side

            var eventTypes = new[] { "Goal","Chance","Assist","Key Pass" };
            // Keys must match the strings in eventTypes exactly, because they are read with the
            // indexer, which throws on a missing key.
            var typeColors = new Dictionary<string,string>
            {
                ["Goal"]     = "#27AE60",
                ["Chance"]   = "#8E44AD",
                ["Assist"]   = "#2980B9",
                ["Key Pass"] = "#D35400",
            };
            var typeBg = new Dictionary<string,string>
            {
                ["Goal"]     = "#D5F5E3",
                ["Chance"]   = "#E8DAEF",
                ["Assist"]   = "#D6EAF8",
                ["Key Pass"] = "#FDEBD0",
            };

            // Layout: 4 blocks side by side, each block = 4 cols + 1 gap
            int blockW = 5;  // 4 data cols + 1 gap
            // The pitch is split into 4 zones across and 5 zones deep, so each block is a 5-row by
            // 4-column grid of cells.
            int gridCols = 4;
            int gridRows = 5;

            for (int evIdx = 0; evIdx < eventTypes.Length; evIdx++)
            {
                string evType = eventTypes[evIdx];
                string mainColor = typeColors[evType];
                string lightBg   = typeBg[evType];
                // Blocks start at columns 1, 6, 11 and 16, leaving columns 5, 10, 15 and 20 empty
                // as gaps.
                int startCol = evIdx * blockW + 1;

                // Block header
                var hCell = ws.Cell(2, startCol);
                hCell.Value = evType;
                hCell.Style.Font.Bold = true;
                hCell.Style.Font.FontSize = 12;
                hCell.Style.Fill.BackgroundColor = XLColor.FromHtml(mainColor);
                hCell.Style.Font.FontColor = XLColor.White;
                hCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                // The block title is merged over its four grid columns only, leaving the gap
                // column free.
                ws.Range(2, startCol, 2, startCol+gridCols-1).Merge();
                ws.Row(2).Height = 22;

                // Filter events for this type
                var evs = allEvents.Where(e => e.EventType?.Equals(evType, System.StringComparison.OrdinalIgnoreCase) == true).ToList();
                // total is the count for this type only, so percentages below add up to about 100
                // within each block.
                int total = evs.Count;

                // Build grid counts
                var counts = new int[gridRows, gridCols];
                foreach (var ev in evs)
                {
                    // Scales the zone value to a grid index and clamps the top edge: ZoneX 0.6
                    // gives (int)2.4 = 2, while ZoneX 1.0 gives 4, which becomes 3.
                    int col = Math.Min(gridCols - 1, (int)(ev.ZoneX * gridCols));
                    int row = Math.Min(gridRows - 1, (int)(ev.ZoneY * gridRows));
                    counts[row, col]++;
                }

                // Write grid — row 3 onwards
                for (int r = 0; r < gridRows; r++)
                {
                    ws.Row(3 + r).Height = 20;
                    for (int c = 0; c < gridCols; c++)
                    {
                        var cell = ws.Cell(3 + r, startCol + c);
                        int count = counts[r, c];
                        // The percentage is this cell's share of the block's events: 4 of 10 goals
                        // in one zone gives 40, shown as "4 (40%)".
                        double pct = total > 0 ? ((double)count / total * 100.0) : 0;

                        if (count > 0)
                        {
                            cell.Value = $"{count} ({pct:0}%)";
                            // Heat color: more = more saturated
                            cell.Style.Fill.BackgroundColor = XLColor.FromHtml(pct > 30 ? mainColor : pct > 15 ? LightenHex(mainColor, 40) : lightBg);
                            // White text is used only on the two darker fills, that is, above 15
                            // percent.
                            cell.Style.Font.FontColor = pct > 15 ? XLColor.White : XLColor.FromHtml("#1A252F");
                            cell.Style.Font.Bold = true;
                        }
                        else
                        {
                            cell.Style.Fill.BackgroundColor = XLColor.FromHtml("#F4F6F7");
                            cell.Style.Font.FontColor = XLColor.LightGray;
                        }
                        cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                        cell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                        cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        cell.Style.Border.OutsideBorderColor = XLColor.FromHtml("#D0D3D4");
                        // Column width is set inside the loop, so each of the four grid columns in
                        // every block ends up 12 wide.
                        ws.Column(startCol + c).Width = 12;
                    }
                }

                // Legend: total count on bottom of block
                var legendCell = ws.Cell(3 + gridRows, startCol);
                legendCell.Value = $"Total: {total}";
                legendCell.Style.Font.Bold = true;
                legendCell.Style.Fill.BackgroundColor = XLColor.FromHtml("#1A252F");
                legendCell.Style.Font.FontColor = XLColor.White;
                ws.Range(3 + gridRows, startCol, 3 + gridRows, startCol + gridCols - 1).Merge();
                legendCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                ws.Row(3 + gridRows).Height = 18;
            }

            // Row label on left (attack direction note)
            string[] rowLabels = { "Zone 1 (Top)", "Zone 2", "Zone 3 (Mid)", "Zone 4", "Zone 5 (Deep)" };
            for (int r = 0; r < gridRows; r++)
            {
                // All labels go in the single column after the last block (column 21) and line up
                // with grid rows 3 to 7.
                var lCell = ws.Cell(3 + r, eventTypes.Length * blockW + 1);
                lCell.Value = rowLabels[r];
                lCell.Style.Font.Italic = true;
                lCell.Style.Font.FontColor = XLColor.Gray;
                ws.Column(eventTypes.Length * blockW + 1).Width = 16;
            }

            // Keeps the title and the block headers in view.
            ws.SheetView.FreezeRows(2);
        }

        /// <summary>
        /// Adds amount to each red, green and blue channel and caps it at 255: "#F0A010" with 40
        /// gives F0+28 capped to FF, A0+28 = C8 and 10+28 = 38, so "#FFC838".
        /// </summary>
        static string LightenHex(string hex, int amount)
        {
            // Any parse or slicing failure, such as a string shorter than six hex digits, makes
            // the method return its input string instead of throwing.
            try
            {
                hex = hex.TrimStart('#');
                int r = Math.Min(255, Convert.ToInt32(hex[..2], 16) + amount);
                int g = Math.Min(255, Convert.ToInt32(hex.Substring(2,2), 16) + amount);
                int b = Math.Min(255, Convert.ToInt32(hex[4..6], 16) + amount);
                return $"#{r:X2}{g:X2}{b:X2}";
            }
            catch { return hex; }
        }

        // ── Helpers ───────────────────────────────────────────────────────────────
        static void StyleHeader(ClosedXML.Excel.IXLCell cell)
        {
            // Shared header style used by every sheet; callers that want a different header color
            // set their own fill and font color after calling it.
            cell.Style.Font.Bold=true;
            cell.Style.Fill.BackgroundColor=XLColor.FromHtml("#1A252F");
            cell.Style.Font.FontColor=XLColor.White;
            cell.Style.Alignment.Horizontal=XLAlignmentHorizontalValues.Center;
            cell.Style.Alignment.Vertical=XLAlignmentVerticalValues.Center;
            cell.Style.Border.BottomBorder=XLBorderStyleValues.Medium;
            cell.Style.Border.BottomBorderColor=XLColor.FromHtml("#2980B9");
        }

        /// <summary>
        /// Maps a rating to a fill in five bands: 9 and up, 7–8, 5–6, 3–4, and everything below 3,
        /// including 0 and negative values.
        /// </summary>
        static XLColor RatingColor(int rating) => rating switch
        {
            >= 9 => XLColor.FromHtml("#D5F5E3"),
            >= 7 => XLColor.FromHtml("#EAFAF1"),
            >= 5 => XLColor.FromHtml("#FEF9E7"),
            >= 3 => XLColor.FromHtml("#FDEBD0"),
            _    => XLColor.FromHtml("#FDEDEC")
        };

        /// <summary>
        /// Turns a session's date string into a sortable DateTime: it first tries the three
        /// day-first formats the training form writes, with the invariant culture, then TryParse
        /// with the current culture, so a month-first culture never swaps day and month.
        /// </summary>
        internal static System.DateTime ParseDate(string s)
        {
            foreach (var fmt in new[]{"dd/MM/yyyy","dd.MM.yyyy","dd-MM-yyyy"})
                if (System.DateTime.TryParseExact(s, fmt, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var d)) return d;
            if (System.DateTime.TryParse(s, out var c)) return c;
            // Unparseable or empty strings become DateTime.MinValue, so those sessions sort before
            // all dated ones instead of stopping the export.
            return System.DateTime.MinValue;
        }
    }
}
