/*
 * Code-behind for the main window that keeps the expanders in the mySp panel mutually exclusive:
 * when one expands, every other Expander child in that panel collapses.
 */
using System.Windows.Controls;

using PipeStandard;

namespace TortaFen
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
        // 互斥展开
        private void Expander_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach(object obj in mySp.Children)
            {
                if(obj is System.Windows.Controls.Expander)
                {
                    Expander exp = (System.Windows.Controls.Expander)obj;
                    // Header is typed as object, so != compares references; the sender itself
                    // stays open, as would any sibling sharing its exact header object.
                    if((sender as System.Windows.Controls.Expander).Header!= exp.Header)
                    {
                        exp.IsExpanded = false;
                    }
                }
            }
        }
    }
}
