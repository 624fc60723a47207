/*
 * Searches the CAD drawing for a point number or text, lists each match with a running index and
 * its coordinates, and zooms the drawing to a match when its row is double-clicked. The search
 * button turns the points returned by CADPipeText.FindText into FindText rows. The double-click
 * handler reads those rows back and passes their text and coordinates to CADPipeText.ZoomText.
 */
using System.Windows;
using System.Windows.Input;
using TortaFen.CADPipe;
using WPF;

namespace TortaFen.Win
{
    /// <summary>
    /// WinFindExpNum.xaml 控件的交互逻辑
    /// </summary>
    public partial class WinFindExpNum : Window
    {
        public WinFindExpNum()
        {
            InitializeComponent();
        }

        //查找文本功能
        private void btnFindExpNum_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing the list first means an empty, unmatched or failed search shows no
                // results from an earlier search.
                lvPoint.ItemsSource = null;

                string TextString = txtExpNum.Text.Trim();

                if (!string.IsNullOrEmpty(TextString))
                {
                    CADPipeText CADPipeText = new CADPipeText();
                    // The five checkbox states are passed in this order as flags that shape the
                    // search.
                    var ptLst = CADPipeText.FindText(TextString, chkTextString.IsChecked.Value, chkDefunXData.IsChecked.Value, chkBlockProp.IsChecked.Value, chkPointProp.IsChecked.Value, chkSelectAll.IsChecked.Value);

                    if (ptLst.Count <= 0)
                    {
                        WPFApplication.ShowMessageBox("在CAD图中未找到“" + TextString + "”！");
                        return;
                    }

                    // Numbering starts at 1, so three matches get IdNum 1, 2 and 3 in the order
                    // FindText returned them.
                    int iNum = 1;
                    var ftLst = new System.Collections.Generic.List<FindText>();
                    foreach (Com.Struct.Point pt in ptLst)
                    {
                        FindText ft = new FindText();

                        ft.IdNum = iNum++;
                        // Each row carries the trimmed search text, not text read from the drawing
                        // at that point.
                        ft.TextString = TextString;
                        ft.x = pt.x;
                        ft.y = pt.y;

                        ftLst.Add(ft);
                    }

                    lvPoint.ItemsSource = ftLst;
                }
                else
                {
                    WPFApplication.ShowMessageBox("查找的点号或文本为空，请先设置再查找！");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception thrown by the search is shown in a message box instead of leaving
                // the handler.
                WPFApplication.ShowMessageBox("查找点号或文本发错误：" + ex.Message);
            }
        }

        //文本点击
        private void lvPoint_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            object selectedItem = lvPoint.SelectedItem;
            if (selectedItem == null) return;
            if (selectedItem is FindText)
            {
                FindText ft = selectedItem as FindText;

                // A row with either coordinate exactly zero produces no zoom.
                if (ft.x == 0 || ft.y == 0)
                {
                    return;
                }

                CADPipeText CADPipeText = new CADPipeText();
                CADPipeText.ZoomText(ft.TextString, ft.x, ft.y);
            }
        }
    }
}
