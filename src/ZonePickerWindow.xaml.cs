/*
 * Asks where on the pitch an event happened. It draws the pitch with the team attacking upwards:
 * the whole pitch, or only the attacking (upper) half. A click marks the spot and confirming sets
 * Confirmed; closing without confirming leaves it false. ZoneX and ZoneY are the spot's fractions
 * (0 to 1) across and down the whole pitch, also when only the half is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FootballBoardV1
{
    public partial class ZonePickerWindow : Window
    {
        public bool Confirmed { get; private set; }
        public double ZoneX { get; private set; } = -1;
        public double ZoneY { get; private set; } = -1;

        private readonly bool _fullPitch;
        private readonly Ellipse _marker = new Ellipse { Width = 14, Height = 14, Fill = Brushes.Gold, Stroke = Brushes.Black, StrokeThickness = 1.5 };

        public ZonePickerWindow(string eventType, bool fullPitch)
        {
            InitializeComponent();
            _fullPitch = fullPitch;
            Title = eventType + " — Zone";
            txtTitle.Text = eventType;
            // The whole pitch is 1.5 times as long as it is wide; the half pitch is half that.
            PitchCanvas.Height = fullPitch ? 450 : 225;
            DrawPitch();
        }

        /// <summary>
        /// Draws the touch lines, goal line, penalty box and six-yard box at the top, and, on the
        /// whole pitch, the halfway line, centre circle and the boxes at the bottom too.
        /// </summary>
        private void DrawPitch()
        {
            double w = PitchCanvas.Width, h = PitchCanvas.Height;
            // The length of the whole pitch, which sets the size of the boxes on either view.
            double len = _fullPitch ? h : h * 2;
            double boxW = w * 0.5, boxH = len * 0.16, sixW = w * 0.24, sixH = len * 0.06;
            AddLine(0, 0, w, 0); AddLine(0, 0, 0, h); AddLine(w, 0, w, h); AddLine(0, h, w, h);
            AddBox((w - boxW) / 2, 0, boxW, boxH);
            AddBox((w - sixW) / 2, 0, sixW, sixH);
            if (_fullPitch)
            {
                AddLine(0, h / 2, w, h / 2);
                AddBox((w - boxW) / 2, h - boxH, boxW, boxH);
                AddBox((w - sixW) / 2, h - sixH, sixW, sixH);
            }
            // The centre circle sits on the halfway line, which is the bottom edge of the half.
            double r = w * 0.15, midY = _fullPitch ? h / 2 : h;
            var circle = new Ellipse { Width = r * 2, Height = r * 2, Stroke = Brushes.White, StrokeThickness = 1.5 };
            Canvas.SetLeft(circle, w / 2 - r);
            Canvas.SetTop(circle, midY - r);
            PitchCanvas.Children.Add(circle);
        }

        private void AddLine(double x1, double y1, double x2, double y2) =>
            PitchCanvas.Children.Add(new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = Brushes.White, StrokeThickness = 1.5 });

        private void AddBox(double x, double y, double w, double h)
        {
            var rect = new Rectangle { Width = w, Height = h, Stroke = Brushes.White, StrokeThickness = 1.5 };
            Canvas.SetLeft(rect, x);
            Canvas.SetTop(rect, y);
            PitchCanvas.Children.Add(rect);
        }

        private void PitchCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var p = e.GetPosition(PitchCanvas);
            ZoneX = System.Math.Clamp(p.X / PitchCanvas.Width, 0, 1);
            // On the half pitch the spot lies in the upper half of the whole pitch.
            double down = System.Math.Clamp(p.Y / PitchCanvas.Height, 0, 1);
            ZoneY = _fullPitch ? down : down * 0.5;

            if (!PitchCanvas.Children.Contains(_marker)) PitchCanvas.Children.Add(_marker);
            Canvas.SetLeft(_marker, p.X - _marker.Width / 2);
            Canvas.SetTop(_marker, p.Y - _marker.Height / 2);
            BtnConfirm.IsEnabled = true;
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            Confirmed = true;
            DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) => Close();
    }
}
