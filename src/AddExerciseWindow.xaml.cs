/*
 * Collects a new training exercise in a modal dialog. The constructor wires the three buttons.
 * Picking an image stores its path. Save checks the title, builds an Exercise from the form into
 * CreatedExercise and closes with DialogResult true. Cancel closes without building one, so
 * CreatedExercise stays null.
 */
using FootballBoardV1.Models;
using Microsoft.Win32;
using System.Windows;

namespace FootballBoardV1
{
    public partial class AddExerciseWindow : Window
    {
        public Exercise? CreatedExercise { get; private set; }
        /// <summary>
        /// Empty means no image was picked, and the Exercise then gets an empty ImagePath.
        /// </summary>
        private string _selectedImagePath = "";

        public AddExerciseWindow()
        {
            InitializeComponent();

            // button events
            btnSelectImage.Click += BtnSelectImage_Click;
            btnSaveExercise.Click += BtnSaveExercise_Click;
            btnCancel.Click += BtnCancel_Click;

            // category
            cmbCategory.SelectedIndex = 0;
        }

        // Image Selection
        private void BtnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Image Files|*.png;*.jpg;*.jpeg;*.bmp"
            };

            // ShowDialog returns a nullable bool; only true (OK) replaces the path, so cancelling
            // keeps any earlier choice.
            if (dialog.ShowDialog() == true)
            {
                _selectedImagePath = dialog.FileName;
                txtImagePath.Text = dialog.FileName;
            }
        }

        private void BtnSaveExercise_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtExerciseTitle.Text))
            {
                MessageBox.Show("Please enter exercise title.");
                return;
            }

            // Text that is not an integer falls back to 15 minutes: "abc" gives 15, "20" gives 20.
            int duration = 15;
            if (int.TryParse(txtDuration.Text, out int parsedDuration)) duration = parsedDuration;

            CreatedExercise = new Exercise
            {
                Title = txtExerciseTitle.Text,
                Description = txtDescription.Text,
                Category = (cmbCategory.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Content?.ToString() ?? "",
                DurationMinutes = duration,
                ImagePath = _selectedImagePath
            };

            this.DialogResult = true;
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
