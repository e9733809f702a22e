/*
 * Edits an existing Player in place: the constructor copies its fields into the form and fills the
 * role and side combos. After that, role changes drive which sides are offered through
 * UpdateSideCombo. btnSave_Click writes nothing back until every check passes, and Cancel closes
 * without touching the Player.
 */
using FootballBoardV1.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace FootballBoardV1
{
    public partial class EditPlayerWindow : Window
    {
        /// <summary>
        /// This is the caller's own instance, so saved edits are visible to the caller without any
        /// copying back.
        /// </summary>
        private readonly Player _player;

        public EditPlayerWindow(Player player)
        {
            InitializeComponent();
            _player = player;

            // إعداد الـ ComboBox
            cmbFoot.ItemsSource = new[] { "Right", "Left", "Both" };
            cmbStatus.ItemsSource = Enum.GetValues(typeof(PlayerStatus));
            cmbRole.ItemsSource = AddPlayerWindow.AllRoles;
            // Puts "(none)" first so the secondary role can be cleared; UpdateSideCombo and
            // btnSave_Click both treat that exact string as no role.
            cmbSecRole.ItemsSource = new List<string> { "(none)" }.Concat(AddPlayerWindow.AllRoles);

            // The markup attaches these handlers, and setting SelectedItem below would fire them.
            // They are detached so the constructor can call UpdateSideCombo itself before the
            // saved side is selected, then reattached at the end.
            cmbRole.SelectionChanged -= cmbRole_SelectionChanged;
            cmbSecRole.SelectionChanged -= cmbSecRole_SelectionChanged;

            // تحميل البيانات الحالية
            txtFirstName.Text = player.FirstName;
            txtLastName.Text = player.LastName;
            txtNickname.Text = player.Nickname;
            txtNumber.Text = player.JerseyNumber.ToString();
            txtPhone.Text = player.Phone;
            txtEmail.Text = player.Email;
            txtNotes.Text = player.Notes;
            if (player.Height > 0) txtHeight.Text = player.Height.ToString();
            if (player.Weight > 0) txtWeight.Text = player.Weight.ToString();
            // default(DateTime) means no birthday is stored. Day and month are zero-padded to fit
            // the two-character boxes, e.g. 9 March becomes "09" and "03".
            if (player.DateOfBirth != default)
            {
                txtBirthDay.Text = player.DateOfBirth.Day.ToString("D2");
                txtBirthMonth.Text = player.DateOfBirth.Month.ToString("D2");
                txtBirthYear.Text = player.DateOfBirth.Year.ToString();
            }

            cmbFoot.SelectedItem = player.PreferredFootLabel;
            cmbStatus.SelectedItem = player.Status;

            // تحميل الدور والجنب
            if (!string.IsNullOrEmpty(player.RoleLabel))
            {
                cmbRole.SelectedItem = player.RoleLabel;
                UpdateSideCombo(cmbRole, cmbSide);
                // This only matches after UpdateSideCombo has loaded the side list for this role.
                cmbSide.SelectedItem = player.MainSideLabel;
            }

            if (!string.IsNullOrEmpty(player.SecondaryRoleLabel))
            {
                cmbSecRole.SelectedItem = player.SecondaryRoleLabel;
                UpdateSideCombo(cmbSecRole, cmbSecSide);
                cmbSecSide.SelectedItem = player.SecondarySideLabel;
            }
            else
            {
                cmbSecRole.SelectedItem = "(none)";
            }

            // ربط الأحداث بعد التحميل
            cmbRole.SelectionChanged += cmbRole_SelectionChanged;
            cmbSecRole.SelectionChanged += cmbSecRole_SelectionChanged;
        }

        // تحديث الـ Side لما يتغير الـ Role
        private void cmbRole_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSideCombo(cmbRole, cmbSide);
        }

        private void cmbSecRole_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSideCombo(cmbSecRole, cmbSecSide);
        }

        // ملؤ الـ Side combo حسب الـ Role المختار
        private static void UpdateSideCombo(ComboBox roleCombo, ComboBox sideCombo)
        {
            var role = roleCombo.SelectedItem as string;
            // No selection, the "(none)" entry or a role missing from RoleSides all leave the side
            // combo empty and disabled, so Save falls back to "Center".
            if (role == null || role == "(none)" || !AddPlayerWindow.RoleSides.ContainsKey(role))
            {
                sideCombo.ItemsSource = null;
                sideCombo.IsEnabled = false;
                return;
            }
            var sides = AddPlayerWindow.RoleSides[role];
            sideCombo.ItemsSource = sides;
            sideCombo.IsEnabled = sides.Count > 1; // لو جنب واحد بس، الـ combo disabled
            // Picks the first side when nothing is selected, so a role with a single side still
            // yields a value even though its combo is disabled.
            if (sideCombo.SelectedItem == null)
                sideCombo.SelectedIndex = 0;
        }

        private void txtNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk must be exactly one digit, or it is swallowed; the 1–99 range is
            // only checked on save.
            e.Handled = !Regex.IsMatch(e.Text, @"^\d$");
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Each check stops at the first failure with a message, so the Player keeps every old
            // value.
            if (string.IsNullOrWhiteSpace(txtLastName.Text) || cmbRole.SelectedItem == null)
            {
                MessageBox.Show("Please enter at least a Last Name and Main Role.");
                return;
            }

            // Rejects values outside 1–99, e.g. "0" or "100".
            if (!int.TryParse(txtNumber.Text, out int number) || number < 1 || number > 99)
            {
                MessageBox.Show("Jersey number must be between 1 and 99.");
                return;
            }

            // ── Email validation ──────────────────────────────────────────────
            var emailInput = txtEmail.Text.Trim();
            if (!string.IsNullOrEmpty(emailInput) && !IsValidEmail(emailInput))
            {
                MessageBox.Show("Please enter a valid email address (must contain @ and a dot after it).");
                return;
            }

            // تحديث بيانات اللاعب
            _player.FirstName = txtFirstName.Text.Trim();
            _player.LastName = txtLastName.Text.Trim();
            _player.Nickname = txtNickname.Text.Trim();
            _player.JerseyNumber = number;
            _player.Email = emailInput;
            _player.Phone = txtPhone.Text.Trim();
            _player.Notes = txtNotes.Text.Trim();

            // The pattern checks skip the assignment when nothing is selected, so the previous
            // foot and status are kept.
            if (cmbFoot.SelectedItem is string foot)
                _player.PreferredFootLabel = foot;
            if (cmbStatus.SelectedItem is PlayerStatus status)
                _player.Status = status;

            _player.RoleLabel = cmbRole.SelectedItem?.ToString() ?? "";
            _player.MainSideLabel = cmbSide.SelectedItem?.ToString() ?? "Center";

            // "(none)" or no selection clears both secondary fields to empty strings, which the
            // constructor reads back as "(none)".
            if (cmbSecRole.SelectedItem is string secRole && secRole != "(none)")
            {
                _player.SecondaryRoleLabel = secRole;
                _player.SecondarySideLabel = cmbSecSide.SelectedItem?.ToString() ?? "Center";
            }
            else
            {
                _player.SecondaryRoleLabel = "";
                _player.SecondarySideLabel = "";
            }

            // تاريخ الميلاد
            if (int.TryParse(txtBirthDay.Text, out int day) &&
                int.TryParse(txtBirthMonth.Text, out int month) &&
                int.TryParse(txtBirthYear.Text, out int year))
            {
                // The date is only written when all three boxes parse. An impossible date such as
                // 31/02/2010 throws in the DateTime constructor, and the previous birthday is
                // kept.
                try { _player.DateOfBirth = new DateTime(year, month, day); } catch { }
            }

            // An empty or non-numeric box leaves the stored height or weight as it was.
            if (int.TryParse(txtHeight.Text, out int h)) _player.Height = h;
            if (int.TryParse(txtWeight.Text, out int w)) _player.Weight = w;

            DialogResult = true;
        }

        // Simple email validation — requires @ with a dot somewhere after it
        private static bool IsValidEmail(string email)
        {
            int atIndex = email.IndexOf('@');
            if (atIndex <= 0) return false;
            string domain = email.Substring(atIndex + 1);
            return domain.Contains('.') && domain.Length > 2;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }
    }
}
