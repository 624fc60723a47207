/*
 * Base window for editing a list in a DataGrid whose columns are generated from T's public
 * properties. The grid is bound to the caller's list, so edits change those objects in place.
 * RowEditEnding records each committed row in editRows, and the Save button commits any open edit
 * before calling the subclass's Save. A successful save clears editRows and shows a message; a
 * failure only shows the error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPF.UiConfigure
{
    /// <summary>
    /// 表格窗口：表格显示一张表，保存按钮保存用户的修改
    /// </summary>
    /// <typeparam name="T">行的类型</typeparam>
    public abstract class WinConfigureTable<T> : Window
    {
        #region 定义时变量
        /// <summary>
        /// 表格
        /// </summary>
        protected readonly DataGrid dataGrid = new DataGrid();

        /// <summary>
        /// 表格的行
        /// </summary>
        protected readonly List<T> rows;

        /// <summary>
        /// 上次保存后用户修改过的行
        /// </summary>
        protected readonly List<T> editRows = new List<T>();

        /// <summary>
        /// 是否只修改已有的行（不增删行，Id不可改）
        /// </summary>
        private readonly bool isModifyOnly;
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="strTitle">窗口标题</param>
        /// <param name="rows">表格的行</param>
        /// <param name="isModifyOnly">是否只修改已有的行</param>
        protected WinConfigureTable(string strTitle, List<T> rows, bool isModifyOnly = false)
        {
            this.rows = rows;
            this.isModifyOnly = isModifyOnly;
            Title = strTitle;
            Width = 900;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Button btnSave = new Button { Content = "保存", Width = 80, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            btnSave.Click += btnSave_Click;
            DockPanel.SetDock(btnSave, Dock.Bottom);
            // In modify-only mode the grid offers no new-row placeholder and rejects Delete.
            dataGrid.CanUserAddRows = !isModifyOnly;
            dataGrid.CanUserDeleteRows = !isModifyOnly;
            // Attached before ItemsSource is set, because setting ItemsSource is what triggers
            // column generation.
            dataGrid.AutoGeneratingColumn += dataGrid_AutoGeneratingColumn;
            dataGrid.RowEditEnding += dataGrid_RowEditEnding;
            dataGrid.ItemsSource = rows;

            // The button is added first and docked to the bottom. The grid, as the last child,
            // fills the rest of the DockPanel.
            DockPanel dockPanel = new DockPanel();
            dockPanel.Children.Add(btnSave);
            dockPanel.Children.Add(dataGrid);
            Content = dockPanel;
        }

        /// <summary>
        /// 保存用户的修改
        /// </summary>
        protected abstract void Save();

        /// <summary>
        /// 文字列表的列显示为逗号分隔的文字；只修改已有的行时Id列只读
        /// </summary>
        private void dataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Keeps Id read-only when rows must be matched to stored data by Id.
            if (isModifyOnly && e.PropertyName == "Id")
            {
                e.Column.IsReadOnly = true;
            }
            if (e.PropertyType == typeof(List<string>))
            {
                ((DataGridTextColumn)e.Column).Binding = new Binding(e.PropertyName) { Converter = new StringListConverter() };
            }
        }

        /// <summary>
        /// 记下用户修改过的行
        /// </summary>
        private void dataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            T row = (T)e.Row.Item;
            // Only committed edits are recorded, and a row edited several times is listed once.
            if (e.EditAction == DataGridEditAction.Commit && !editRows.Contains(row))
            {
                editRows.Add(row);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Commits the row still being edited, so RowEditEnding records it before Save reads
            // editRows.
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            try
            {
                Save();
                editRows.Clear();
                WPFApplication.ShowMessageBox("保存成功！");
            }
            catch (Exception ex)
            {
                WPFApplication.ShowMessageBox("保存发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 文字列表与逗号分隔的文字互相转换
        /// </summary>
        private class StringListConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // For example, a list ["a", "b"] shows as "a,b", and null shows as empty text.
                return value == null ? "" : string.Join(",", (List<string>)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Splits on both the ASCII comma and the full-width comma, trims each item and
                // drops empty entries. For example, "a，, b" becomes ["a", "b"].
                return ((string)value).Split(new[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries).Select(b => b.Trim()).ToList();
            }
        }
    }
}
