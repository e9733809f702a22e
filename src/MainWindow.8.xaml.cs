using System.Windows;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
    }
}
