using Autodesk.AutoCAD.Runtime;
using WPF.UiConfigure;

namespace TortaFen.CADCmd
{
    /// <summary>
    /// Parameter windows; each command opens its window modally and has only a short name.
    /// </summary>
    public class CADCmdParameter : CADCmdBase
    {
        [CommandMethod("SBZ")]
        public void CmdShowPipeStandard()
        {
            // The cast to System.Windows.Window makes the call resolve to WPF's modal ShowDialog.
            WinPipeStandard cl = new WinPipeStandard();
            ((System.Windows.Window)cl).ShowDialog();
        }

        [CommandMethod("STC")]
        public void CmdShowPipeTypeColour()
        {
            WinPipeTypeColour cl = new WinPipeTypeColour();
            ((System.Windows.Window)cl).ShowDialog();
        }

        [CommandMethod("SPB")]
        public void CmdShowPointBlock()
        {
            WinPointBlock cl = new WinPointBlock();
            ((System.Windows.Window)cl).ShowDialog();
        }

        [CommandMethod("SPS")]
        public void CmdShowPipeSelectList()
        {
            WinPipeSelectList cl = new WinPipeSelectList();
            ((System.Windows.Window)cl).ShowDialog();
        }

    }
}
