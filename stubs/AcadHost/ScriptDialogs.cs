// Stand-in for the user at the host: answers the plug-in's Windows Forms message boxes and file and folder dialogs from the script.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace AcadHost
{
    /// <summary>
    /// 用脚本回答插件弹出的Windows Forms模态对话框（需要图形显示，如Xvfb）：
    /// 消息框的文字记入命令行消息，取脚本下一行为按钮（OK、Cancel、Yes、No，空行为默认按钮）；
    /// 文件、文件夹对话框取脚本下一行为路径（空行或*Cancel*为取消）；脚本用完时一律取消
    /// </summary>
    public static class ScriptDialogs
    {
        /// <summary>
        /// 本线程的检查定时器（模态对话框的消息循环中触发）
        /// </summary>
        [ThreadStatic]
        private static Timer timer;

        /// <summary>
        /// 在当前线程开始回答此后弹出的对话框
        /// </summary>
        public static void Start()
        {
            if (timer == null)
            {
                timer = new Timer { Interval = 50 };
                timer.Tick += (sender, e) => AnswerOpenDialog();
                timer.Start();
            }
        }

        /// <summary>
        /// 回答当前打开的模态对话框
        /// </summary>
        private static void AnswerOpenDialog()
        {
            Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None);
            if (form == null)
            {
                return;
            }
            string answer = StandIn.Input.Count > 0 ? StandIn.Input.Dequeue().Trim() : "*Cancel*";
            FieldInfo textField = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (textField != null)
            {
                StandIn.Messages.Add(form.Text + "：" + textField.GetValue(form));
                Button[] buttons = form.Controls.OfType<Button>().ToArray();
                Button button = answer.Length == 0 ? (form.AcceptButton as Button ?? buttons.First())
                    : buttons.FirstOrDefault(b => b.Text.Equals(answer, StringComparison.OrdinalIgnoreCase)) ?? buttons.Last();
                button.PerformClick();
                return;
            }
            CommonDialog dialog = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as CommonDialog;
            if (dialog == null || answer.Length == 0 || answer == "*Cancel*")
            {
                form.DialogResult = DialogResult.Cancel;
                return;
            }
            if (dialog is FolderBrowserDialog folderDialog)
            {
                folderDialog.SelectedPath = answer;
                form.DialogResult = DialogResult.OK;
                return;
            }
            // 文件对话框：在文件名框中键入路径，再按确定键；确定键可能再弹出消息框（如覆盖确认），
            // 触发中的定时器不会再触发，由另一个定时器回答它
            AllControls(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = answer;
            using (Timer inner = new Timer { Interval = 50 })
            {
                inner.Tick += (sender, e) => AnswerOpenDialog();
                inner.Start();
                ((Button)form.AcceptButton).PerformClick();
            }
        }

        /// <summary>
        /// 控件及其全部下级控件
        /// </summary>
        private static IEnumerable<Control> AllControls(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
