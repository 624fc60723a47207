/*
 * Fills a palette menu. The constructor lists the pipe standards from ScPipeStandard.GetStandards
 * and selects the one whose Id equals Com.ComApplication.CurrentPipeStandardId. It then walks the
 * menu's expanders and attaches a click handler to each button it finds. A click reads the command
 * text from the button's Tag and sends it through CADCommand. Choosing another standard in the
 * list writes its Id back to ComApplication.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TortaFen.CADCmd;
using Autodesk.AutoCAD.ApplicationServices.Core;


namespace TortaFen
{
    public partial class UcSystemMenu : UserControl
    {
        public UcSystemMenu()
        {
            

            InitializeComponent();

            // Any exception while loading standards is shown in a message box and the constructor
            // goes on, so the buttons are still wired.
            try
            {
                Com.Configure.ScPipeStandard scPipeStandard = new Com.Configure.ScPipeStandard();
                List<Com.Configure.ScPipeStandard> pipeStandards = scPipeStandard.GetStandards();
                this.listPipeStandard.Items.Clear();
                // This is the fallback when no standard's Id matches the current one; if several
                // match, the last one in the list wins.
                Com.Configure.ScPipeStandard scPipeStandardSelect = new Com.Configure.ScPipeStandard();
                foreach (var item in pipeStandards)
                {
                    this.listPipeStandard.Items.Add(item);
                    if (Com.ComApplication.CurrentPipeStandardId == item.Id)
                    {
                        scPipeStandardSelect = item;
                    }
                }
                this.listPipeStandard.SelectedItem = scPipeStandardSelect;
            }
            catch (Exception ex)
            {
                WPF.WPFApplication.ShowMessageBox("模式加载错误：" + ex.Message);
            }

            // Only Expanders placed directly in gridSystemMenu are searched, and any other direct
            // child, including a button, gets no handler.
            foreach (var item in this.gridSystemMenu.Children)//设置面板按钮单击事件调用控制台函数
            {

                if (item is Expander)
                {
                    GetButtonClick((Expander)item);
                }
            }
        }

        /// <summary>
        /// 调用操作控制台命令
        /// </summary>
        /// <param name="exp"></param>
        private void GetButtonClick(Expander exp)
        {
            // Only StackPanel content is searched: buttons get the handler, nested Expanders
            // recurse, and GroupBoxes are searched one level deep.
            if (exp.Content is StackPanel)
            {
                foreach (var item in ((StackPanel)exp.Content).Children)
                {
                    if (item is Button)
                    {
                        Button button = (Button)item;
                        button.Click += new RoutedEventHandler(Button_Click);
                    }
                    else if (item is Expander)
                    {
                        GetButtonClick((Expander)item);
                    }
                    else if (item is GroupBox)
                    {
                        GetButtonClick((GroupBox)item);
                    }
                }
            }
        }

        /// <summary>
        /// 调用操作控制台命令
        /// </summary>
        /// <param name="gb"></param>
        private void GetButtonClick(GroupBox gb)
        {
            // Only buttons directly in the GroupBox's StackPanel are wired, and containers inside
            // it are not searched.
            if (gb.Content is StackPanel)
            {
                foreach (var item in ((StackPanel)gb.Content).Children)
                {
                    if (item is Button)
                    {
                        Button button = (Button)item;
                        button.Click += new RoutedEventHandler(Button_Click);
                    }

                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;

            // A button with no Tag, or a Tag whose text is empty, does nothing when clicked.
            if (button.Tag != null)
            {
                string strCommand = button.Tag.ToString();
                if (!string.IsNullOrEmpty(strCommand))
                {
                    CADAppliction cADAppliction = new CADAppliction();
                    // On every click, the palette's keep-focus setting is changed before the
                    // command text is sent.
                    cADAppliction.SetPaletteKeepFocus_False();
                    CADCommand cADCommand = new CADCommand();
                    cADCommand.InputCommand(strCommand);
                }

            }
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {

        }

        private void listPipeStandard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var itemList = e.AddedItems;
            // AddedItems is empty when an item is only deselected, so the current standard then
            // stays as it was; of several added items, only the first is used.
            if (itemList.Count > 0)
            {
                object obj = itemList[0];
                if (obj is Com.Configure.ScPipeStandard)
                {
                    Com.Configure.ScPipeStandard scPipeStandard = obj as Com.Configure.ScPipeStandard;
                    // The Id is both stored in CurrentPipeStandardId and passed to
                    // SetCurrentPipeStandard.
                    Com.ComApplication.CurrentPipeStandardId = scPipeStandard.Id;
                    Com.ComApplication.SetCurrentPipeStandard(scPipeStandard.Id);
                }
            }

        }
    }
}
