/*
 * Edits the list of pipe standards. Rows may be added and deleted here, and the whole list is
 * saved back.
 */
using Com.Configure;

namespace WPF.UiConfigure
{
    /// <summary>
    /// 管线标准设置
    /// </summary>
    public class WinPipeStandard : WinConfigureTable<ScPipeStandard>
    {
        public WinPipeStandard() : base("管线标准", new ScPipeStandard().GetStandards())
        {
        }

        protected override void Save()
        {
            new ScPipeStandard().SaveStandards(rows);
        }
    }
}
