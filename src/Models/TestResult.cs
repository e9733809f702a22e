/*
 * Holds one result of a fitness test: the day it was taken, the measured value and a note.
 */
using System;

namespace FootballBoardV1.Models
{
    public class TestResult
    {
        public DateTime Date { get; set; }
        public double Value { get; set; }
        public string Notes { get; set; } = string.Empty;
    }
}
