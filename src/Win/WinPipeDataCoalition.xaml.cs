/*
 * A window for gathering Access database files and an output path: file names picked in a
 * multi-select open dialog are appended to listDataFiles, and txtDataFilesNum is refreshed with
 * the list count after each add or remove. The dialogs are the WinForms ones, so their results are
 * compared with System.Windows.Forms.DialogResult.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Data.OleDb;


namespace TortaFen.Win
{
    /// <summary>
    /// WinPipeDataCoalition.xaml 的交互逻辑
    /// </summary>
    public partial class WinPipeDataCoalition : Window
    {
        public WinPipeDataCoalition()
        {
            // Loads the XAML and binds the named controls used by the handlers below.
            InitializeComponent();            
        }

        private void btnGetFiles_Click(object sender, RoutedEventArgs e)
        {            
            OpenFileDialog thisDialog = new OpenFileDialog();
            thisDialog.Filter = "数据库文件(*.mdb)|*.mdb;*mde";
            thisDialog.Title = "打开管线Access数据库";
            thisDialog.FileName = "";
            thisDialog.Multiselect = true;
            if (thisDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // New names are appended without checking for duplicates, so picking the same file
                // twice lists it twice.
                foreach(string fileName in thisDialog.FileNames)
                    this.listDataFiles.Items.Add(fileName);            
                this.txtDataFilesNum.Text = this.listDataFiles.Items.Count.ToString();
            }
        }

        private void btnDelFiles_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and this guard keeps RemoveAt from
            // throwing in that case.
            if (this.listDataFiles.SelectedIndex >= 0)
                this.listDataFiles.Items.RemoveAt(this.listDataFiles.SelectedIndex);
            this.txtDataFilesNum.Text = this.listDataFiles.Items.Count.ToString();
        }

        private void btnCoalition_Click(object sender, RoutedEventArgs e)
        {
        }

        private List<string> GetColumnNames(OleDbConnection conn, string strTableName)
        {
            List<string> columnNames = new List<string>();
            return columnNames;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnGetSavePath_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog thisDialog = new SaveFileDialog();
            thisDialog.Filter = "数据库文件(*.mdb)|*.mdb";
            thisDialog.Title = "保存管线Access数据库";            
            thisDialog.FileName = "";
            // Only OK overwrites txtSavePath, so cancelling keeps any earlier path.
            if (thisDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)            
                this.txtSavePath.Text = thisDialog.FileName;
        }

        private void listDataFiles_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {            
            // Recounts Items when the list's data context changes, apart from the add and remove
            // handlers.
            this.txtDataFilesNum.Text = this.listDataFiles.Items.Count.ToString();
        }
    }
}
