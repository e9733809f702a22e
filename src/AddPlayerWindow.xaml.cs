/*
 * Collects a new player in a modal form and fills the Player created in the constructor. The
 * constructor loads the role, foot and status lists, and choosing a main or secondary role refills
 * its side list from RoleSides. Save validates the input, copies the fields into NewPlayer and
 * sets DialogResult true. Cancel closes without it.
 */
using FootballBoardV1.Models;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace FootballBoardV1
{
    public partial class AddPlayerWindow : Window
    {
        public Player NewPlayer { get; private set; }

        public AddPlayerWindow()
        {
            InitializeComponent();
            NewPlayer = new Player();

            cmbRole.ItemsSource = AllRoles;
            // Puts "(none)" first so the secondary role can be left empty; the result is a new
            // list, so AllRoles itself is unchanged.
            cmbSecRole.ItemsSource = new List<string> { "(none)" }.Concat(AllRoles).ToList();
            cmbFoot.ItemsSource = new[] { "Right", "Left", "Both" };
            // Lists the PlayerStatus values in the order Enum.GetValues returns them, and
            // preselects the first.
            cmbStatus.ItemsSource = Enum.GetValues(typeof(PlayerStatus));
            cmbStatus.SelectedIndex = 0;
        }

        // All football roles with their allowed lateral sides.
        public static readonly List<string> AllRoles = new()
        {
            "Goalkeeper", "Central Defender", "Back", "Defensive Midfielder",
            "Central Midfielder", "No. 10 / Attacking Midfielder", "Winger", "Forward"
        };

        /// <summary>
        /// Keys must match the AllRoles strings exactly, because UpdateSideCombo looks up the
        /// selected text; a role without a key gets an empty, disabled side list.
        /// </summary>
        public static readonly Dictionary<string, List<string>> RoleSides = new()
        {
            ["Goalkeeper"]                    = new() { "Center" },
            ["Central Defender"]              = new() { "Left", "Center", "Right" },
            ["Back"]                          = new() { "Left", "Right" },
            ["Defensive Midfielder"]          = new() { "Left", "Center", "Right" },
            ["Central Midfielder"]            = new() { "Left", "Center", "Right" },
            ["No. 10 / Attacking Midfielder"] = new() { "Center" },
            ["Winger"]                        = new() { "Left", "Right" },
            ["Forward"]                       = new() { "Center" },
        };

        private void cmbRole_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            => UpdateSideCombo(cmbRole, cmbSide);

        private void cmbSecRole_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            => UpdateSideCombo(cmbSecRole, cmbSecSide);

        /// <summary>
        /// A role with one side shows it preselected but disabled, so Goalkeeper gives Center. Back
        /// gives Left and Right, enabled, with Left preselected. No role, or an unknown one, clears
        /// and disables the list.
        /// </summary>
        private static void UpdateSideCombo(System.Windows.Controls.ComboBox roleCombo, System.Windows.Controls.ComboBox sideCombo)
        {
            if (roleCombo.SelectedItem is not string role || !RoleSides.ContainsKey(role))
            {
                sideCombo.ItemsSource = null;
                sideCombo.IsEnabled = false;
                return;
            }

            var sides = RoleSides[role];
            sideCombo.ItemsSource = sides;
            sideCombo.IsEnabled = sides.Count > 1;
            sideCombo.SelectedIndex = 0;
        }

        // Only digits allowed
        private void txtNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
            => e.Handled = !Regex.IsMatch(e.Text, @"^\d$");

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtLastName.Text) || cmbRole.SelectedItem == null)
            {
                System.Windows.MessageBox.Show("Please enter at least a Last Name and Main Role.");
                return;
            }

            // Empty text, "0" or "00" fail here; the digit-only input handler and MaxLength 2
            // limit what can be typed.
            if (!int.TryParse(txtNumber.Text, out int jerseyN) || jerseyN < 1 || jerseyN > 99)
            {
                MessageBox.Show("Jersey number must be between 1 and 99.");
                return;
            }

            string emailVal = txtEmail.Text.Trim();
            if (!string.IsNullOrEmpty(emailVal) && !IsValidEmail(emailVal))
            {
                System.Windows.MessageBox.Show("Please enter a valid email address (must contain @ and a dot after it).");
                return;
            }

            NewPlayer.FirstName = txtFirstName.Text.Trim();
            NewPlayer.LastName = txtLastName.Text.Trim();
            NewPlayer.Nickname = txtNickname.Text.Trim();
            NewPlayer.JerseyNumber = jerseyN;
            NewPlayer.Email = emailVal;
            NewPlayer.Phone = txtPhone.Text.Trim();
            NewPlayer.Notes = txtNotes.Text.Trim();

            if (cmbFoot.SelectedItem is string foot) NewPlayer.PreferredFootLabel = foot;

            if (cmbStatus.SelectedItem is PlayerStatus s) NewPlayer.Status = s;

            // Main role + lateral side
            NewPlayer.RoleLabel = cmbRole.SelectedItem.ToString();
            // Falls back to Center when the side list has no selection.
            NewPlayer.MainSideLabel = cmbSide.SelectedItem?.ToString() ?? "Center";

            // Optional secondary role
            if (cmbSecRole.SelectedItem is string sec && sec != "(none)")
            {
                // Choosing "(none)" skips this block, so the secondary fields keep the values
                // Player starts with.
                NewPlayer.SecondaryRoleLabel = sec;
                NewPlayer.SecondarySideLabel = cmbSecSide.SelectedItem?.ToString() ?? "Center";
            }

            if (int.TryParse(txtBirthDay.Text, out int day) &&
                int.TryParse(txtBirthMonth.Text, out int month) &&
                int.TryParse(txtBirthYear.Text, out int year))
            {
                // Runs only when all three parts parse as integers. An impossible date such as
                // 31/02 makes the DateTime constructor throw; the catch swallows it and leaves
                // DateOfBirth unchanged.
                try { NewPlayer.DateOfBirth = new DateTime(year, month, day); }
                catch { }
            }

            // Only whole numbers parse: "180.5" fails, and Height keeps its previous value.
            if (int.TryParse(txtHeight.Text, out int h)) NewPlayer.Height = h;
            if (int.TryParse(txtWeight.Text, out int w)) NewPlayer.Weight = w;

            // On a window opened with ShowDialog, setting DialogResult closes it and returns true,
            // after which the caller reads NewPlayer.
            DialogResult = true;
        }

        private static bool IsValidEmail(string email)
        {
            int atIndex = email.IndexOf('@');
            if (atIndex <= 0) return false;
            string afterAt = email.Substring(atIndex + 1);
            return afterAt.Contains('.') && afterAt.Length > 2;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) => Close();
    }

    internal static class ListExtensions
    {
        /// <summary>
        /// Returns a new list holding all of a followed by all of b, and changes neither input.
        /// </summary>
        public static List<string> Concat(this List<string> a, List<string> b)
        {
            var result = new List<string>(a);
            result.AddRange(b);
            return result;
        }
    }
}
