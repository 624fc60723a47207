/*
 * Edits the pipe types and colours of the current pipe standard. CurrentPipeStandardId is read
 * when the window loads the rows and again when it saves them.
 */
using Com;
using Com.Configure;

namespace WPF.UiConfigure
{
    /// <summary>
    /// 当前管线标准的管线类型与颜色设置
    /// </summary>
    public class WinPipeTypeColour : WinConfigureTable<ScPipeTypeColour>
    {
        public WinPipeTypeColour() : base("管线类型与颜色", new ScPipeTypeColour().GetPipeTypeColours(ComApplication.CurrentPipeStandardId))
        {
        }

        protected override void Save()
        {
            new ScPipeTypeColour().SavePipeTypeColours(ComApplication.CurrentPipeStandardId, rows);
        }
    }
}
