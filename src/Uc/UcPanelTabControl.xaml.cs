/*
 * Switches which panel fills gridPanel when a button in gridButton is clicked, keeping one
 * instance of each panel for the control's lifetime. Button_Click is the single path for
 * switching: it restyles every button by comparing Tag text, then clears gridPanel and adds the
 * panel that matches the clicked button's Tag. LoadPointPanel and LoadPlinePanel reuse it by
 * passing their named buttons as the sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TortaFen.Uc
{
    /// <summary>
    /// UcPanelTabControl.xaml 的交互逻辑
    /// </summary>
    public partial class UcPanelTabControl : UserControl
    {
        /// <summary>
        /// Each panel is created once with this control and re-added on every switch, so state held
        /// inside a panel survives switching away and back.
        /// </summary>
        public UcPointProperty ucPointProperty  = new UcPointProperty();
        public UcPlineProperty ucPlineProperty = new UcPlineProperty();
        public UcPanelTools ucPanelTools = new UcPanelTools();
        public UcPanelTabControl()
        {
            InitializeComponent();
            // The point panel is shown first here without calling Button_Click, so button
            // highlighting starts as defined in XAML.
            gridPanel.Children.Clear();
            gridPanel.Children.Add(ucPointProperty);
        }

        public void LoadPointPanel()
        {
            // Null event args are fine because Button_Click reads only the sender.
            Button_Click(btnPoint, null);
        }

        public void LoadPlinePanel()
        {
            Button_Click(btnPline, null);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((TabControl)sender).SelectedItem!=null)
            {
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {            
            // A sender that is not a Button changes neither the styling nor the panel.
            if (sender is Button)
            {
                Button btn = (Button)sender;

                foreach(var child in gridButton.Children)
                {
                    if(child is Button)
                    {
                        Button b = (Button)child;
                        // Buttons are matched by Tag text, not by reference, so any buttons
                        // sharing the clicked button's Tag are highlighted together.
                        if(b.Tag.ToString()== btn.Tag.ToString())
                        {
                            b.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF050505"));
                            b.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                        }
                        else
                        {
                            b.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                            b.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3B4453"));
                        }
                    }
                }

                // The panel is cleared before the switch, so the two cases that only break, and
                // any unmatched Tag, leave gridPanel empty.
                gridPanel.Children.Clear();

                switch (btn.Tag.ToString())
                {
                    case "管点":
                        gridPanel.Children.Add(ucPointProperty);
                        break;
                    case "管线":
                        gridPanel.Children.Add(ucPlineProperty);
                        break;
                    case "加点":
                        break;
                    case "工具":
                        gridPanel.Children.Add(ucPanelTools);
                        break;
                    case "设置":
                        break;
                }
            }
        }
    }
}
