/*
 * Code-behind for a window where the user picks processing steps with checkboxes in two panels,
 * sp1 and sp2, and then runs them. The clear, select-all and default buttons only change checkbox
 * states. The dispose button copies six of those states onto a new DaoPipeDispose object as flags
 * and calls DataDisposal, then UpdateMapNum when the map-number box is checked. It reports the
 * outcome in a message box.
 */
using DaoBase.DaoPipe;
using DaoFactory.DaoPipe;
using System;
using WPF;

namespace TortaFen.Win
{
    public partial class WinDataDispose
    {
        public WinDataDispose()
        {
            InitializeComponent();
        }

        private void btnDefault_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The clear handler ignores its arguments, so passing nulls is harmless. Defaults
            // therefore start from all boxes unchecked, and only the two boxes below end up
            // checked.
            btnClear_Click(null, null);

            chkPoint.IsChecked = true;
            chkPline.IsChecked = true;
        }

        private void btnClear_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only direct CheckBox children of each panel are changed; other controls, and
            // checkboxes nested inside inner containers, are left as they are.
            foreach (object o in sp1.Children)
            {
                if (o is System.Windows.Controls.CheckBox)
                {
                    System.Windows.Controls.CheckBox chk = o as System.Windows.Controls.CheckBox;
                    chk.IsChecked = false;
                }
            }

            foreach (object o in sp2.Children)
            {
                if (o is System.Windows.Controls.CheckBox)
                {
                    System.Windows.Controls.CheckBox chk = o as System.Windows.Controls.CheckBox;
                    chk.IsChecked = false;
                }
            }
        }

        private void btnSelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (object o in sp1.Children)
            {
                if (o is System.Windows.Controls.CheckBox)
                {
                    System.Windows.Controls.CheckBox chk = o as System.Windows.Controls.CheckBox;
                    chk.IsChecked = true;
                }
            }

            foreach (object o in sp2.Children)
            {
                if (o is System.Windows.Controls.CheckBox)
                {
                    System.Windows.Controls.CheckBox chk = o as System.Windows.Controls.CheckBox;
                    chk.IsChecked = true;
                }
            }
        }

        private void btnDispose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new object is created on every click, so no flag values carry over between runs.
            DaoPipeDisposeBase dao = new DaoPipeDispose();
            string msg = string.Empty;

            try
            {
                // IsChecked is a nullable bool, and .Value throws if a box is in the indeterminate
                // state; the catch below then shows that error.
                dao.IsDisposePipePoint = chkPoint.IsChecked.Value;
                dao.IsDisposePipePline = chkPline.IsChecked.Value;
                dao.IsFillIFeatureOnPipeNum = chkPipeNum.IsChecked.Value;
                dao.IsFillInMapName = chkMapName.IsChecked.Value;
                dao.IsFillInMapNum = chkMapNum.IsChecked.Value;
                dao.IsFillInBelong = chkBelong.IsChecked.Value;

                dao.DataDisposal();

                // This step runs after DataDisposal and reads the checkbox directly, not the
                // IsFillInMapNum flag.
                if (chkMapNum.IsChecked.Value)
                {
                    dao.UpdateMapNum();
                }

                WPFApplication.ShowMessageBox("数据库初始化完毕！");

                // The window closes only after success; on an exception it stays open so the user
                // can adjust the choices and retry.
                Close();
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("数据库初始化发生错误：" + msg + "\n" + ex.Message);
            }
        }

        private void btnExit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
