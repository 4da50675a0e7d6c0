using System.Windows;
using System.Windows.Controls;

namespace GalreVio
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Only loads the XAML layout, with no further code-behind logic.
        /// </summary>
        public Window1()
        {
            InitializeComponent();
        }
    }
}
