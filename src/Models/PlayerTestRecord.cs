/*
 * Holds every result of one fitness test for one player, kept in date order, with the unit and
 * whether a lower value is better. Best, latest and trend are read from those results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FootballBoardV1.Models
{
    public class PlayerTestRecord
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid PlayerId { get; set; }
        public string PlayerName { get; set; } = string.Empty;
        public PhysicalTestType TestType { get; set; }
        public string CustomName { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public bool LowerIsBetter { get; set; }
        public List<TestResult> Results { get; set; } = new List<TestResult>();

        /// <summary>
        /// The custom name for a Custom test, otherwise the test type's name.
        /// </summary>
        public string DisplayName => TestType == PhysicalTestType.Custom ? CustomName : TestType.ToString();

        /// <summary>
        /// The lowest value when lower is better, otherwise the highest; 0 with no results.
        /// </summary>
        public double GetBestResult(bool lowerIsBetter)
        {
            if (Results.Count == 0) return 0;
            return lowerIsBetter ? Results.Min(r => r.Value) : Results.Max(r => r.Value);
        }

        /// <summary>
        /// The value of the last result, which is the latest since results are kept in date order.
        /// </summary>
        public double GetLatestResult() => Results.Count == 0 ? 0 : Results[Results.Count - 1].Value;

        /// <summary>
        /// Compares the last two results: "▲ +0.15" when the latest improved on the one before,
        /// "▼ -0.15" when it did not, and "—" with fewer than two results.
        /// </summary>
        public string Trend
        {
            get
            {
                if (Results.Count < 2) return "—";
                double diff = Results[Results.Count - 1].Value - Results[Results.Count - 2].Value;
                bool improved = LowerIsBetter ? diff < 0 : diff > 0;
                return (improved ? "▲ +" : "▼ -") + Math.Abs(diff).ToString("F2");
            }
        }
    }
}
