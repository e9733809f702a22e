/*
 * Holds one training drill: title, description, category and minutes, an optional picture (as a
 * path or as Base64 text) and the drawn drill board as JSON.
 */
using System;

namespace FootballBoardV1.Models
{
    public class Exercise
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public int DurationMinutes { get; set; }
        public string ImagePath { get; set; } = string.Empty;
        public string ImageBase64 { get; set; } = string.Empty;
        public string ExerciseBoardJson { get; set; } = string.Empty;
    }
}
