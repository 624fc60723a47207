/*
 * Edits the attribute selection lists of the current pipe standard. CurrentPipeStandardId is read
 * when the window loads the rows and again when it saves them.
 */
using Com;
using Com.Configure;

namespace WPF.UiConfigure
{
    /// <summary>
    /// 当前管线标准的属性选择列表设置
    /// </summary>
    public class WinPipeSelectList : WinConfigureTable<ScPipeSelectList>
    {
        public WinPipeSelectList() : base("属性选择列表", new ScPipeSelectList().GetPipeSelectLists(ComApplication.CurrentPipeStandardId))
        {
        }

        protected override void Save()
        {
            new ScPipeSelectList().SavePipeSelectLists(ComApplication.CurrentPipeStandardId, rows);
        }
    }
}
