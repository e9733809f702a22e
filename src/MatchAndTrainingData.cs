/*
 * Holds the data behind the board's match and training screens. It covers a match-state wrapper
 * around a squad player, fixed formation coordinates and match settings. It also has rows for
 * expected players, attendance and injuries, plus records for saving a training session and
 * filling its sheet. Only the match wrapper and the attendance row raise change notifications, and
 * only for their state or presence. Training data appears twice: as exercise view-model rows with
 * string fields for saving, and as plain exercises grouped by phase for the sheet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using FootballBoardV1.Models;
using Microsoft.Win32;

namespace FootballBoardV1
{
    /// <summary>
    /// Player must be assigned before a binding reads JerseyNumber, DisplayLabel or RoleShort,
    /// because each of them dereferences it directly.
    /// </summary>
    public class MatchPlayerVM : INotifyPropertyChanged
    {
        public Player Player { get; set; }
        public int JerseyNumber => Player.JerseyNumber;
        public string State
        {
            get => _state;
            // Setting State also raises a change for Icon, which is derived from State; without
            // that, a bound icon would keep showing the previous state.
            set { _state = value; OnPropertyChanged("State"); OnPropertyChanged("Icon"); OnPropertyChanged("DisplayLabel"); }
        }
        /// <summary>
        /// A new wrapper starts as "Available", which maps to an empty icon.
        /// </summary>
        private string _state = "Available";
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged(string n) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(n));

        /// <summary>
        /// Falls back to LastName when Nickname is null or empty, so a nickname of "" still shows a
        /// label.
        /// </summary>
        public string DisplayLabel =>
            string.IsNullOrEmpty(Player.Nickname) ? Player.LastName : Player.Nickname;
        public string RoleShort => Player.RoleLabel ?? "";
        /// <summary>
        /// Matching is exact and case-sensitive: "Absent" gives ✗, "Bench" gives B, and any other
        /// string, including "Available" or "absent", gives no icon.
        /// </summary>
        public string Icon => State switch { "Absent" => "✗", "Bench" => "B", _ => "" };
    }

    // ── Formation slot (fractional position [0,1]) ────────────────────────
    public class FormationSlot
    {
        public string Label { get; }
        public double RelX { get; }
        public double RelY { get; }
        /// <summary>
        /// The values are set only here, so a slot cannot move after creation; a different layout
        /// needs new slots.
        /// </summary>
        public FormationSlot(string label, double relX, double relY) { Label = label; RelX = relX; RelY = relY; }
    }
}


namespace FootballBoardV1
{
    /// <summary>
    /// The defaults give an eleven-player start and four generic event labels, and CoachEmail stays
    /// empty until it is set.
    /// </summary>
    public class MatchSettings
    {
        public int MaxStartingPlayers { get; set; } = 11;
        public string CustomEvent1 { get; set; } = "Event 1";
        public string CustomEvent2 { get; set; } = "Event 2";
        public string CustomEvent3 { get; set; } = "Event 3";
        public string CustomEvent4 { get; set; } = "Event 4";
        public bool IsMultiSubs { get; set; }
        public string CoachEmail { get; set; } = string.Empty;
    }

    // ViewModel for player expected state in Create Match
    public class PlayerExpectedViewModel
    {
        public Guid Id { get; set; }
        public int JerseyNumber { get; set; }
        public string Nickname { get; set; } = string.Empty;
        /// <summary>
        /// Each player starts as expected and as a central midfielder until changed.
        /// </summary>
        public bool IsExpected { get; set; } = true;
        public PlayerRole Role { get; set; } = PlayerRole.Midfielder;
        public string Side { get; set; } = "Center"; // "Left", "Center", "Right"
    }

    // ViewModel for player attendance with rating in Match Details
    public class PlayerAttendanceViewModel : INotifyPropertyChanged
    {
        public Guid Id { get; set; }
        public int JerseyNumber { get; set; }
        public string Nickname { get; set; } = string.Empty;
        private bool _present = true;
        public bool Present
        {
            get => _present;
            // Only Present raises a change notification, so Rating or Comment changed in code is
            // not pushed to bound controls.
            set { _present = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Present))); }
        }
        public int Rating { get; set; }
        public string Comment { get; set; } = string.Empty;
        /// <summary>
        /// Enumerable.Range(0, 11) yields the eleven values 0 through 10, giving a 0–10 rating
        /// scale; each row builds its own list.
        /// </summary>
        public List<int> RatingOptions { get; } = Enumerable.Range(0, 11).ToList();

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The row as a saved session lists it: by Nickname, with attendance, rating and comment.
        /// </summary>
        public TrainPlayerAttend ToAttend() => new TrainPlayerAttend { Name = Nickname, Attended = Present, Rating = Rating, Comment = Comment };
    }

    // ViewModel for injuries in Match Details
    public class InjuryViewModel
    {
        public Guid PlayerId { get; set; }
        public string PlayerName { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
    }

    // Classes for training session save/load
    public class TrainingSessionSave
    {
        /// <summary>
        /// Every field is a string, including the minute counts, so values are kept as entered
        /// without parsing.
        /// </summary>
        public string Date { get; set; } = "";
        public string Duration { get; set; } = "";
        public string SessionType { get; set; } = "";
        public string Location { get; set; } = "";
        public string WarmUpDesc { get; set; } = "";
        public string WarmUpMin { get; set; } = "";
        public string PrepDesc { get; set; } = "";
        public string PrepMin { get; set; } = "";
        public string MainDesc { get; set; } = "";
        public string MainMin { get; set; } = "";
        public string CoolDesc { get; set; } = "";
        public string CoolMin { get; set; } = "";
        public List<ExerciseViewModel> WarmUpExercises { get; set; } = new List<ExerciseViewModel>();
        public List<ExerciseViewModel> PrepExercises { get; set; } = new List<ExerciseViewModel>();
        public List<ExerciseViewModel> MainExercises { get; set; } = new List<ExerciseViewModel>();
        public List<ExerciseViewModel> CoolExercises { get; set; } = new List<ExerciseViewModel>();
        public int PlayerCount { get; set; }
        /// <summary>
        /// Attendance is keyed by Name, not by Id, and PlayerCount is stored on its own rather than
        /// derived from this list.
        /// </summary>
        public List<TrainPlayerAttend> Players { get; set; } = new List<TrainPlayerAttend>();
        /// <summary>
        /// The share (0–100) of the listed players who attended; 0 when none are listed.
        /// </summary>
        public double AttendanceRate => Players.Count > 0 ? 100.0 * Players.Count(p => p.Attended) / Players.Count : 0;

        /// <summary>
        /// A new file name for a session on the given date. Dots and slashes in the date text
        /// become dashes, so "dd/MM/yyyy" input yields "Session_dd-MM-yyyy_xxxxxx.json". The six hex
        /// characters from a fresh Guid let several sessions share a date without overwriting each
        /// other.
        /// </summary>
        public static string NewFileName(string date) =>
            $"Session_{date.Replace(".", "-").Replace("/", "-")}_{Guid.NewGuid().ToString("N").Substring(0, 6)}.json";
    }

    public class TrainPlayerAttend
    {
        public string Name { get; set; } = "";
        public bool Attended { get; set; }
        public int Rating { get; set; }
        public string Comment { get; set; } = "";
    }

    // ViewModel for exercises in Training Session
    public class ExerciseViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public int DurationMinutes { get; set; }
        /// <summary>
        /// Computed from DurationMinutes, so 15 gives "15 min"; it has no setter and holds no value
        /// of its own.
        /// </summary>
        public string DurationDisplay => $"{DurationMinutes} min";
        /// <summary>
        /// Defaults to a fresh Exercise, so Source is not null unless it is set to null.
        /// </summary>
        public Exercise Source { get; set; } = new Exercise();
        public string PhaseTag { get; set; } = string.Empty;
    }

    public class TrainingPdfData
    {
        public string Date { get; set; } = string.Empty;
        public string Duration { get; set; } = string.Empty;
        public string SessionType { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
        /// <summary>
        /// Maps a role key to the player names under it; it starts empty, so a session with no
        /// players has no groups.
        /// </summary>
        public Dictionary<string, List<string>> PlayersByRole { get; set; } = new();
        public string WarmUpDesc { get; set; } = string.Empty;
        public string WarmUpMin { get; set; } = string.Empty;
        /// <summary>
        /// The phases hold plain Exercise objects, unlike the ExerciseViewModel rows in
        /// TrainingSessionSave.
        /// </summary>
        public List<Exercise> WarmUpExercises { get; set; } = new();
        public string PrepDesc { get; set; } = string.Empty;
        public string PrepMin { get; set; } = string.Empty;
        public List<Exercise> PrepExercises { get; set; } = new();
        public string MainDesc { get; set; } = string.Empty;
        public string MainMin { get; set; } = string.Empty;
        public List<Exercise> MainExercises { get; set; } = new();
        public string CoolDesc { get; set; } = string.Empty;
        public string CoolMin { get; set; } = string.Empty;
        public List<Exercise> CoolExercises { get; set; } = new();
    }
}
