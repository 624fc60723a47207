/*
 * Gathers circle and label options from the form into an EntFindPointHZero and passes it to
 * CADPipePoint.FindPointHZero, which does the drawing work.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TortaFen.Win
{
    /// <summary>
    /// WinFindPointHZero.xaml 的交互逻辑
    /// </summary>
    public partial class WinFindPointHZero : Window
    {
        public WinFindPointHZero()
        {
            InitializeComponent();
            // These three label texts are offered, with the first preselected. Whatever Text holds
            // on OK is passed on, trimmed.
            cobDrawTextString.Items.Add("高程为零");
            cobDrawTextString.Items.Add("图上加点");
            cobDrawTextString.Items.Add("高程为零，未测量");
            cobDrawTextString.Text = "高程为零";
        }
        #region 按钮事件
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Com.Entity.EntFindPointHZero Entity = new Com.Entity.EntFindPointHZero();
            if (chkDrawCircle.IsChecked == true)
            {
                Entity.IsDrawCircle = true;
            }
            // Radius and text height are set only when their boxes parse; otherwise the entity
            // keeps its own values.
            double dblSize = 0.0;
            if (double.TryParse(txtRadius.Text.Trim(), out dblSize))
            {
                Entity.Radius = dblSize;
            }
            if (chkDrawText.IsChecked == true)
            {
                Entity.IsDrawText = true;
            }
            if (double.TryParse(txtTextHeight.Text.Trim(), out dblSize))
            {
                Entity.TextHeight = dblSize;
            }

            Entity.DrawTextString = cobDrawTextString.Text.Trim();
            
            //开始查找高程为零
            if(Entity.IsDrawCircle || Entity.IsDrawText)
            {
                try
                {
                    this.Close();
                    CADPipe.CADPipePoint cadPipePoint = new CADPipe.CADPipePoint();
                    cadPipePoint.FindPointHZero(Entity);
                }
                catch(Exception ex)
                {
                    WPF.WPFApplication.ShowMessageBox("查找高程为零发生错误："+ex.Message);
                }
            }
        }
        private void btnON_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
