/*
 * Edits the point block settings of the current pipe standard. CurrentPipeStandardId is read when
 * the window loads the rows and again when it saves them.
 */
using Com;
using Com.Configure;

namespace WPF.UiConfigure
{
    /// <summary>
    /// 当前管线标准的管点图块设置
    /// </summary>
    public class WinPointBlock : WinConfigureTable<ScPointBlock>
    {
        public WinPointBlock() : base("管点图块", new ScPointBlock().GetPointBlocks(ComApplication.CurrentPipeStandardId))
        {
        }

        protected override void Save()
        {
            new ScPointBlock().SavePointBlocks(ComApplication.CurrentPipeStandardId, rows);
        }
    }
}
