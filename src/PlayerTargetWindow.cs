/*
 * Edits one player's season targets: goals, assists, clean sheets and goals conceded. The dialog is
 * built in code from the brushes in App.xaml's resources. It shows the stored values, and Save,
 * once all four boxes hold whole numbers of 0 or more, sets Result to a new target with the same
 * PlayerId and Position and closes with DialogResult true. Cancel or closing leaves Result null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public class PlayerTargetWindow : Window
    {
        /// <summary>
        /// The edited target, set only by a successful Save.
        /// </summary>
        public PlayerTarget? Result { get; private set; }

        /// <summary>
        /// The four boxes start from the existing target's values; Save keeps its PlayerId and
        /// Position.
        /// </summary>
        public PlayerTargetWindow(Player player, PlayerTarget existing)
        {
            // The dialog is built in code, not XAML. FindResource throws when a key cannot be
            // found, so every brush key used here must be in App.xaml's resources.
            Title = $"Edit Targets — {player.DisplayName}";
            Width = 500;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = (System.Windows.Media.Brush)FindResource("BgDarkBrush");
            ResizeMode = ResizeMode.CanResize;
            MinWidth = 420;
            MinHeight = 400;

            // Seven auto-sized rows stack from top to bottom. The collapsed error text takes no
            // space until a validation failure shows it.
            var outer = new Grid { Margin = new Thickness(20) };
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // title
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // current values
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // 2 inputs row 1
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // 2 inputs row 2
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // note
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // error
            outer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // buttons

            // Title
            var titleLbl = new TextBlock
            {
                Text = "✏  Edit Targets",
                Foreground = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 18)
            };
            Grid.SetRow(titleLbl, 0);
            outer.Children.Add(titleLbl);

            // Current values info box
            var infoBox = new Border
            {
                Background = (System.Windows.Media.Brush)FindResource("BgCardBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("BorderBrush"),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(14, 12, 14, 12),
                Margin = new Thickness(0, 0, 0, 18)
            };
            var infoSp = new StackPanel();
            // The heading shows the player's DisplayName and, if present, the target's position.
            infoSp.Children.Add(new TextBlock
            {
                Text = $"⚽ {player.DisplayName}" + (!string.IsNullOrEmpty(existing.Position) ? $"  •  {existing.Position}" : ""),
                Foreground = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 0, 0, 10)
            });

            // The four value panels fill one row of a 4-column grid.
            var gridInfo = new System.Windows.Controls.Primitives.UniformGrid
            {
                Columns = 4,
                Rows = 2
            };
            // These show the values stored before editing.
            gridInfo.Children.Add(MkSmallPanel("⚽ Goals", $"{existing.Goals}", (System.Windows.Media.Brush)FindResource("AccentGoldBrush")));
            gridInfo.Children.Add(MkSmallPanel("🎯 Assists", $"{existing.Assists}", (System.Windows.Media.Brush)FindResource("SkyBlueBrush")));
            gridInfo.Children.Add(MkSmallPanel("🧤 Clean Sheets", $"{existing.CleanSheets}", (System.Windows.Media.Brush)FindResource("AccentGreenBrush")));
            gridInfo.Children.Add(MkSmallPanel("🥅 Goals Conceded", $"{existing.GoalsConceded}", (System.Windows.Media.Brush)FindResource("GrayTextBrush")));
            infoSp.Children.Add(gridInfo);
            infoBox.Child = infoSp;
            Grid.SetRow(infoBox, 1);
            outer.Children.Add(infoBox);

            // Input row 1: Goals, Assists
            var inputRow1 = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 8) };

            var goalsBox = new StackPanel { Orientation = Orientation.Vertical, Width = 155 };
            goalsBox.Children.Add(new TextBlock { Text = "Goals Target", Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"), FontSize = 10, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) });
            // Each box is pre-filled with the current target; a stored -1 (not applicable) is
            // pre-filled as 0, so Save's check below accepts the form as shown.
            var txtGoals = new TextBox
            {
                Text = existing.Goals.ToString(),
                Background = (System.Windows.Media.Brush)FindResource("BgMidBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                BorderThickness = new Thickness(1.5),
                Padding = new Thickness(10, 8, 10, 8),
                Height = 32,
                FontSize = 13
            };
            goalsBox.Children.Add(txtGoals);
            inputRow1.Children.Add(goalsBox);

            var assistBox = new StackPanel { Orientation = Orientation.Vertical, Width = 155, Margin = new Thickness(20, 0, 0, 0) };
            assistBox.Children.Add(new TextBlock { Text = "Assists Target", Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"), FontSize = 10, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) });
            var txtAssists = new TextBox
            {
                Text = existing.Assists.ToString(),
                Background = (System.Windows.Media.Brush)FindResource("BgMidBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                BorderThickness = new Thickness(1.5),
                Padding = new Thickness(10, 8, 10, 8),
                Height = 32,
                FontSize = 13
            };
            assistBox.Children.Add(txtAssists);
            inputRow1.Children.Add(assistBox);

            Grid.SetRow(inputRow1, 2);
            outer.Children.Add(inputRow1);

            // Input row 2: Clean Sheets, Goals Conceded
            var inputRow2 = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 12) };

            var csBox = new StackPanel { Orientation = Orientation.Vertical, Width = 155 };
            csBox.Children.Add(new TextBlock { Text = "Clean Sheets Target", Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"), FontSize = 10, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) });
            var txtCS = new TextBox
            {
                Text = Math.Max(0, existing.CleanSheets).ToString(),
                Background = (System.Windows.Media.Brush)FindResource("BgMidBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                BorderThickness = new Thickness(1.5),
                Padding = new Thickness(10, 8, 10, 8),
                Height = 32,
                FontSize = 13
            };
            csBox.Children.Add(txtCS);
            inputRow2.Children.Add(csBox);

            var conBox = new StackPanel { Orientation = Orientation.Vertical, Width = 155, Margin = new Thickness(20, 0, 0, 0) };
            conBox.Children.Add(new TextBlock { Text = "Goals Conceded Target (lower)", Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"), FontSize = 10, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) });
            var txtCon = new TextBox
            {
                Text = Math.Max(0, existing.GoalsConceded).ToString(),
                Background = (System.Windows.Media.Brush)FindResource("BgMidBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                BorderBrush = (System.Windows.Media.Brush)FindResource("AccentGoldBrush"),
                BorderThickness = new Thickness(1.5),
                Padding = new Thickness(10, 8, 10, 8),
                Height = 32,
                FontSize = 13
            };
            conBox.Children.Add(txtCon);
            inputRow2.Children.Add(conBox);

            Grid.SetRow(inputRow2, 3);
            outer.Children.Add(inputRow2);

            // Note
            var note = new TextBlock
            {
                Text = "💡 These values are the player's actual season targets from their profile. Changes will sync with their profile.",
                Foreground = (System.Windows.Media.Brush)FindResource("GrayTextBrush"),
                FontSize = 11,
                TextWrapping = TextWrapping.Wrap
            };
            Grid.SetRow(note, 4);
            outer.Children.Add(note);

            // Error message
            var errText = new TextBlock
            {
                Foreground = new SolidColorBrush(Colors.White),   // overridden in ReportTargetError
                FontSize = 10,
                Margin = new Thickness(0, 8, 0, 0),
                Visibility = Visibility.Collapsed
            };
            // Starts collapsed. ReportTargetError recolours and reveals it, and nothing hides it
            // again while the dialog stays open.
            Grid.SetRow(errText, 5);
            outer.Children.Add(errText);

            // Buttons
            var btnRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 20, 0, 0)
            };

            var btnCancel = new Button
            {
                Content = "Cancel",
                Background = new SolidColorBrush(Color.FromRgb(0x4e, 0x5d, 0x70)),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                Padding = new Thickness(18, 10, 18, 10),
                MinWidth = 80,
                Margin = new Thickness(0, 0, 8, 0)
            };
            // Cancel only closes the window and leaves Result null, so nothing typed is kept.
            btnCancel.Click += (s, ev) => Close();
            btnRow.Children.Add(btnCancel);

            var btnSave = new Button
            {
                Content = "💾 Save",
                Background = (System.Windows.Media.Brush)FindResource("AccentGreenBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("WhiteBrush"),
                Padding = new Thickness(18, 10, 18, 10),
                MinWidth = 80,
                FontWeight = FontWeights.Bold
            };
            btnSave.Click += (s, ev) =>
            {
                // Fields are checked in screen order and the first failure stops the handler. Only
                // one message shows at a time, and nothing is saved until all four parse as whole
                // numbers of 0 or more. Trim lets " 5 " through, while "5.0" or an empty box fails
                // TryParse.
                if (!int.TryParse(txtGoals.Text.Trim(), out var eG) || eG < 0)
                { ReportTargetError(errText, "Goals Target must be 0 or greater."); return; }
                if (!int.TryParse(txtAssists.Text.Trim(), out var eA) || eA < 0)
                { ReportTargetError(errText, "Assists Target must be 0 or greater."); return; }
                if (!int.TryParse(txtCS.Text.Trim(), out var eCS) || eCS < 0)
                { ReportTargetError(errText, "Clean Sheets Target must be 0 or greater."); return; }
                if (!int.TryParse(txtCon.Text.Trim(), out var eCon) || eCon < 0)
                { ReportTargetError(errText, "Goals Conceded Target must be 0 or greater (lower = better)."); return; }

                // The caller replaces the season's target for this player with Result.
                Result = new PlayerTarget
                {
                    PlayerId = existing.PlayerId,
                    Position = existing.Position,
                    Goals = eG,
                    Assists = eA,
                    CleanSheets = eCS,
                    GoalsConceded = eCon
                };
                DialogResult = true;
            };
            btnRow.Children.Add(btnSave);

            Grid.SetRow(btnRow, 6);
            outer.Children.Add(btnRow);

            Content = outer;
        }

        /// <summary>
        /// The error colour is set here rather than at creation, so the text only turns red once a
        /// message is shown. Each call replaces the previous message.
        /// </summary>
        static void ReportTargetError(TextBlock txt, string msg)
        {
            txt.Text = $"⚠ {msg}";
            txt.Foreground = new SolidColorBrush(Color.FromRgb(0xFE, 0x6B, 0x75));
            txt.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A small caption over a bold value in the given brush, one cell of the stored-values box.
        /// </summary>
        static StackPanel MkSmallPanel(string label, string value, Brush brush)
        {
            var sp = new StackPanel { Margin = new Thickness(0, 0, 8, 6) };
            sp.Children.Add(new TextBlock { Text = label, Foreground = brush, FontSize = 10 });
            sp.Children.Add(new TextBlock { Text = value, Foreground = brush, FontSize = 15, FontWeight = FontWeights.Bold });
            return sp;
        }
    }
}
