/*
 * Tests StatsExporter's sheet builders and its date reading on small data made here. Export opens a
 * save dialog, so the private members are called by reflection, the builders on a workbook the
 * test creates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using ClosedXML.Excel;
using FootballBoardV1.Models;
using Xunit;

namespace FootballBoardV1.Tests
{
    public class StatsExporterTests
    {
        /// <summary>
        /// Finds a private static StatsExporter method by name and invokes it; the arguments must
        /// match its parameter order, and any throw arrives wrapped by reflection.
        /// </summary>
        static void Build(string name, params object?[] args) =>
            typeof(StatsExporter).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, args);

        /// <summary>
        /// Nick has a nickname and jersey 9 and Other has neither nickname nor a low jersey to
        /// spare, so lookups and jersey ordering differ between them.
        /// </summary>
        static readonly Player Nick = new Player { FirstName = "Nikos", LastName = "Pappas", Nickname = "Niko", JerseyNumber = 9 };
        static readonly Player Other = new Player { FirstName = "Tom", LastName = "Reed", JerseyNumber = 4 };

        /// <summary>
        /// Each played match is finished with Nick starting and Other on the bench, which decides
        /// the minutes credited later.
        /// </summary>
        static Match Played(DateTime date, params MatchEvent[] events) => new Match
        {
            Opponent = "Rovers", MatchDate = date, IsFinished = true, GoalsFor = 2, GoalsAgainst = 1,
            StartingLineupIds = new List<Guid> { Nick.Id }, SubstitutesIds = new List<Guid> { Other.Id },
            Events = new List<MatchEvent>(events)
        };

        /// <summary>
        /// Zone coordinates default to -1, which the shot map treats as having no zone.
        /// </summary>
        static MatchEvent Ev(string type, Player p, double x = -1, double y = -1) =>
            new MatchEvent { EventType = type, PlayerId = p.Id, ZoneX = x, ZoneY = y };

        [Fact]
        public void PlayerSheet_TotalsGoalsAndFindsTrainingByNickname()
        {
            // The unfinished third match also has a goal by Nick; the asserted total of 2 shows it
            // is not counted, nor is Other's goal.
            var matches = new List<Match>
            {
                Played(new DateTime(2026, 3, 1), Ev("Goal", Nick), Ev("Goal", Other), Ev("Assist", Nick)),
                Played(new DateTime(2026, 3, 8), Ev("Goal", Nick)),
                new Match { IsFinished = false, StartingLineupIds = new List<Guid> { Nick.Id }, Events = new List<MatchEvent> { Ev("Goal", Nick) } },
            };
            // The sessions test nickname matching: "niko" in lower case still matches, the 06/03
            // absence is listed, and the "Pappas" entry under the last name is not found, leaving
            // three rows.
            var sessions = new List<TrainingSessionSave>
            {
                new TrainingSessionSave { Date = "02/03/2026", Players = new List<TrainPlayerAttend> { new TrainPlayerAttend { Name = "niko", Attended = true, Rating = 7 } } },
                new TrainingSessionSave { Date = "05/03/2026", Players = new List<TrainPlayerAttend> { new TrainPlayerAttend { Name = "Niko", Attended = true, Rating = 8 } } },
                new TrainingSessionSave { Date = "06/03/2026", Players = new List<TrainPlayerAttend> { new TrainPlayerAttend { Name = "Niko", Attended = false } } },
                new TrainingSessionSave { Date = "07/03/2026", Players = new List<TrainPlayerAttend> { new TrainPlayerAttend { Name = "Pappas", Attended = true } } },
            };
            using var wb = new XLWorkbook();
            // Arguments: workbook, the player, sessions, matches and test records.
            Build("BuildPlayerSheet", wb, Nick, sessions, matches, new List<PlayerTestRecord>());

            var ws = wb.Worksheet("Player Summary");
            Assert.Equal("TOTAL", ws.Cell(7, 1).GetString());
            Assert.Equal("2 matches", ws.Cell(7, 5).GetString());
            Assert.Equal(2, ws.Cell(7, 6).GetValue<int>());
            Assert.Equal(1, ws.Cell(7, 7).GetValue<int>());
            // Training section: title on 9, headers on 10, three sessions found by nickname on 11–13.
            Assert.Equal("02/03/2026", ws.Cell(11, 1).GetString());
            Assert.Equal("No", ws.Cell(13, 3).GetString());
            // Two of three found sessions were attended; the rating average 7.5 comes from 7 and 8
            // only, leaving out the absent session.
            Assert.Equal("Attendance: 2/3", ws.Cell(14, 1).GetString());
            Assert.Equal(7.5, ws.Cell(14, 4).GetValue<double>());
        }

        [Fact]
        public void TrainingSheet_MarksAttendanceAndAveragesRatingsPerPlayer()
        {
            // Sessions are given out of date order, so the sheet's sorting is what puts 02/03 in
            // column 2.
            var sessions = new List<TrainingSessionSave>
            {
                new TrainingSessionSave { Date = "09/03/2026", SessionType = "Tactical", Players = new List<TrainPlayerAttend>
                    { new TrainPlayerAttend { Name = "Niko", Attended = true, Rating = 8 }, new TrainPlayerAttend { Name = "Reed", Attended = false } } },
                new TrainingSessionSave { Date = "02/03/2026", Players = new List<TrainPlayerAttend>
                    { new TrainPlayerAttend { Name = "Niko", Attended = true, Rating = 7 }, new TrainPlayerAttend { Name = "Reed", Attended = true } } },
            };
            using var wb = new XLWorkbook();
            Build("BuildTrainingSheet", wb, new List<Player> { Nick, Other }, sessions);

            var ws = wb.Worksheet("Training");
            // Sessions in date order; Other (#4, no nickname: found by last name) first.
            Assert.StartsWith("02/03/2026", ws.Cell(1, 2).GetString());
            Assert.Equal("✓", ws.Cell(2, 2).GetString());
            Assert.Equal("No", ws.Cell(2, 3).GetString());
            // Other has no rating set in either session, so its average shows a dash rather than a
            // number.
            Assert.Equal("—", ws.Cell(2, 4).GetString());
            Assert.Equal(8, ws.Cell(3, 4).GetValue<int>());   // 7.5 rounds away from zero
        }

        [Fact]
        public void MatchesSheet_CreditsMinutesAndGoalsPerPlayer()
        {
            // Nick scores twice and Other, on the bench, makes one assist.
            var matches = new List<Match> { Played(new DateTime(2026, 3, 1), Ev("Goal", Nick), Ev("Goal", Nick), Ev("Assist", Other)) };
            using var wb = new XLWorkbook();
            Build("BuildMatchesSheet", wb, new List<Player> { Nick, Other }, matches);

            var ws = wb.Worksheet("Matches");
            // Rows in jersey order: Other (#4) then Nick (#9); columns: match, Goals, Assists, Minutes.
            Assert.Equal("45' 🅰1", ws.Cell(2, 2).GetString());
            Assert.Equal("90' ⚽2", ws.Cell(3, 2).GetString());
            Assert.Equal(2, ws.Cell(3, 3).GetValue<int>());
            Assert.Equal(90, ws.Cell(3, 5).GetValue<int>());
        }

        [Fact]
        public void TestSheets_OneSheetPerTestWithBestAndLatest()
        {
            // Two results, 4.5 then 4.8, with lower better, so best and latest differ.
            var rec = new PlayerTestRecord { PlayerId = Nick.Id, TestType = PhysicalTestType.Sprint30m, Unit = "sec", LowerIsBetter = true };
            rec.Results.Add(new TestResult { Date = new DateTime(2026, 3, 1), Value = 4.5 });
            rec.Results.Add(new TestResult { Date = new DateTime(2026, 4, 1), Value = 4.8 });
            using var wb = new XLWorkbook();
            Build("BuildTestSheets", wb, new List<Player> { Nick, Other }, new List<PlayerTestRecord> { rec });

            var ws = wb.Worksheet("Sprint30m");
            Assert.Equal("Sprint30m (sec) — lower is better", ws.Cell(1, 1).GetString());
            Assert.Equal("#9 Niko", ws.Cell(3, 1).GetString());
            Assert.Equal(4.5, ws.Cell(3, 4).GetValue<double>());
            Assert.Equal(4.8, ws.Cell(3, 5).GetValue<double>());
            // Other has no record for this test, so no row follows Nick's.
            Assert.True(ws.Cell(4, 1).IsEmpty());
        }

        [Fact]
        public void ShotMapSheet_SortsZonedEventsIntoGridAndSkipsWithoutZones()
        {
            // Other's goal has no zone and is left out, so each zoned goal is 1 of 2, or 50%.
            var matches = new List<Match> { Played(new DateTime(2026, 3, 1), Ev("Goal", Nick, 0.6, 0.95), Ev("Goal", Nick, 1.0, 0.1), Ev("Goal", Other)) };
            using var wb = new XLWorkbook();
            // A null player filter keeps every player's events.
            Build("BuildShotMapSheet", wb, matches, new List<Player> { Nick, Other }, null);

            var ws = wb.Worksheet("Shot Map");
            // Grid row r and column c land on sheet row 3 + r and column 1 + c, so row 4, column 2
            // is cell (7, 3).
            Assert.Equal("1 (50%)", ws.Cell(7, 3).GetString());   // row 4, column 2
            Assert.Equal("1 (50%)", ws.Cell(3, 4).GetString());   // row 0, clamped to column 3
            Assert.Equal("Total: 2", ws.Cell(8, 1).GetString());

            using var empty = new XLWorkbook();
            // Filtered to Other, whose only goal has no zone, no sheet is added at all.
            Build("BuildShotMapSheet", empty, matches, new List<Player> { Other }, Other);
            Assert.False(empty.Worksheets.Contains("Shot Map"));
        }

        [Fact]
        public void ParseDate_ReadsTheFormsDayFirstDateOnAMonthFirstCulture()
        {
            // The culture is process-wide for this thread, so it is restored in finally to keep
            // other tests unaffected.
            var saved = CultureInfo.CurrentCulture;
            try
            {
                // Under en-US, 05/03/2026 would read as May 3, so getting March 5 shows ParseDate
                // reads day first regardless of culture.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                var parsed = typeof(StatsExporter).GetMethod("ParseDate", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { "05/03/2026" });
                Assert.Equal(new DateTime(2026, 3, 5), parsed);
            }
            finally { CultureInfo.CurrentCulture = saved; }
        }
    }
}
