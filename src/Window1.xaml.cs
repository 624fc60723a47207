/*
 * Code-behind for a secondary window whose only work is loading its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace TortaFen
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        public Window1()
        {
            InitializeComponent();
        }
    }
}
