/*
 * Keeps a window reusable by cancelling every close request and hiding it instead, so it can be
 * shown again later.
 */
using System.Windows;

namespace DrasaVo
{
    public partial class DNDWindow : Window
    {
        public DNDWindow()
        {
            InitializeComponent();
            Closing += Window_Closing;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }
    }
}
