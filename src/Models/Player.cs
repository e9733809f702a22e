/*
 * Holds one squad player as saved in Players: identity, contact details, body figures, status and
 * playing position. FullName, DisplayName, FullPosition and Age are computed from the stored
 * values and are not saved as data of their own.
 */
using System;

namespace FootballBoardV1.Models
{
    public class Player
    {
        /// <summary>
        /// Each new player gets its own Guid; files and match events refer to the player by it.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Nickname { get; set; } = string.Empty;
        public int JerseyNumber { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string Email { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string ParentContact { get; set; } = string.Empty;
        public string Notes { get; set; } = string.Empty;
        public double Height { get; set; }
        public double Weight { get; set; }
        public DateTime LastPhysicalUpdate { get; set; }
        public PlayerStatus Status { get; set; }
        public StrongFoot PreferredFoot { get; set; }
        public string PreferredFootLabel { get; set; } = string.Empty;
        public string RoleLabel { get; set; } = string.Empty;
        public string MainSideLabel { get; set; } = string.Empty;
        public string SecondaryRoleLabel { get; set; } = string.Empty;
        public string SecondarySideLabel { get; set; } = string.Empty;
        public PlayerRole MainRole { get; set; }
        public FieldSide MainSide { get; set; }

        public string FullName => $"{FirstName} {LastName}".Trim();

        /// <summary>
        /// The nickname when one is set, otherwise the full name.
        /// </summary>
        public string DisplayName => string.IsNullOrWhiteSpace(Nickname) ? FullName : Nickname;

        /// <summary>
        /// The role label with the side in brackets when a side is set, e.g. "Winger (Left)".
        /// </summary>
        public string FullPosition => string.IsNullOrWhiteSpace(MainSideLabel)
            ? RoleLabel
            : $"{RoleLabel} ({MainSideLabel})";

        /// <summary>
        /// Whole years from DateOfBirth to today; a birthday later this year is not yet counted.
        /// </summary>
        public int Age
        {
            get
            {
                var today = DateTime.Today;
                int age = today.Year - DateOfBirth.Year;
                if (DateOfBirth.Date > today.AddYears(-age)) age--;
                return age;
            }
        }

        /// <summary>
        /// The jersey number and DisplayName, e.g. "#9 Niko"; lists without a template show this.
        /// </summary>
        public override string ToString() => $"#{JerseyNumber} {DisplayName}";
    }
}
