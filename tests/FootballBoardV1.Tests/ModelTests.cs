/*
 * Tests the model classes' computed rules: a player's age, display name and full position, a test
 * record's best, latest, trend and display name, and a training session's attendance rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FootballBoardV1.Models;
using Xunit;

namespace FootballBoardV1.Tests
{
    public class ModelTests
    {
        [Fact]
        public void Age_CountsOnlyWholeYears()
        {
            // Both birth dates are taken from today, so the expected ages hold whatever day the
            // test runs.
            var today = DateTime.Today;
            Assert.Equal(20, new Player { DateOfBirth = today.AddYears(-20) }.Age);
            // The birth date is one day later than twenty years ago, so the twentieth birthday is
            // still tomorrow and Age must stay at 19.
            Assert.Equal(19, new Player { DateOfBirth = today.AddYears(-20).AddDays(1) }.Age);
        }

        [Fact]
        public void DisplayName_PrefersNicknameElseFullName()
        {
            Assert.Equal("Leo", new Player { FirstName = "Leon", LastName = "Berg", Nickname = "Leo" }.DisplayName);
            Assert.Equal("Leon Berg", new Player { FirstName = "Leon", LastName = "Berg" }.DisplayName);
            // The name parts are joined with one space whatever text they hold, so a
            // placeholder-like pair still reads as one line.
            Assert.Equal("— All Players —", new Player { FirstName = "— All", LastName = "Players —" }.DisplayName);
        }

        [Fact]
        public void FullPosition_AddsSideOnlyWhenSet()
        {
            Assert.Equal("Winger (Left)", new Player { RoleLabel = "Winger", MainSideLabel = "Left" }.FullPosition);
            Assert.Equal("Forward", new Player { RoleLabel = "Forward" }.FullPosition);
        }

        /// <summary>
        /// Results are dated one day apart from 2026-03-01, so the order given is also date order
        /// and the last value is the latest.
        /// </summary>
        static PlayerTestRecord Record(bool lowerIsBetter, params double[] values)
        {
            var rec = new PlayerTestRecord { LowerIsBetter = lowerIsBetter, TestType = PhysicalTestType.Sprint10m };
            for (int i = 0; i < values.Length; i++)
                rec.Results.Add(new TestResult { Date = new DateTime(2026, 3, 1).AddDays(i), Value = values[i] });
            return rec;
        }

        [Fact]
        public void BestAndLatest_FollowDirectionAndOrder()
        {
            // GetBestResult takes its direction from its argument, not from the record's
            // LowerIsBetter: true picks the minimum 3.9, false the maximum 4.2, and the latest is
            // the last-dated 4.0.
            var rec = Record(true, 4.2, 3.9, 4.0);
            Assert.Equal(3.9, rec.GetBestResult(true));
            Assert.Equal(4.2, rec.GetBestResult(false));
            Assert.Equal(4.0, rec.GetLatestResult());
        }

        [Fact]
        public void Trend_ComparesLastTwoByDirection()
        {
            // With lower better, 4.10 to 3.95 is a gain shown as ▲ +0.15; with higher better the
            // same change is ▼ -0.15; an unchanged value counts as not improved (▼ -0.00); one
            // result gives "—".
            Assert.Equal("▲ +0.15", Record(true, 4.10, 3.95).Trend);
            Assert.Equal("▼ -0.15", Record(false, 4.10, 3.95).Trend);
            Assert.Equal("▼ -0.00", Record(false, 4.10, 4.10).Trend);
            Assert.Equal("—", Record(true, 4.10).Trend);
        }

        [Fact]
        public void DisplayName_UsesCustomNameOnlyForCustomTests()
        {
            // CustomName is ignored unless the test type is Custom, so a named Sprint10m still
            // shows its type name.
            Assert.Equal("Sprint10m", new PlayerTestRecord { TestType = PhysicalTestType.Sprint10m, CustomName = "x" }.DisplayName);
            Assert.Equal("Agility T", new PlayerTestRecord { TestType = PhysicalTestType.Custom, CustomName = "Agility T" }.DisplayName);
        }

        [Fact]
        public void AttendanceRate_IsShareOfListedPlayersWhoAttended()
        {
            static TrainingSessionSave Session(params bool[] attended) => new TrainingSessionSave
            {
                Players = attended.Select(a => new TrainPlayerAttend { Attended = a }).ToList()
            };
            // The rate is the percentage of listed players who attended: 1 of 4 gives 25, and an
            // empty list gives 0.
            Assert.Equal(100, Session(true, true).AttendanceRate);
            Assert.Equal(25, Session(true, false, false, false).AttendanceRate);
            Assert.Equal(0, Session(false, false).AttendanceRate);
            Assert.Equal(0, Session().AttendanceRate);
        }
    }
}
