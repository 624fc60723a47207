/*
 * Registers four single-name parameter commands, each opening one configuration window with
 * ShowDialog, so the command waits until that window closes; none of them sets CAD focus or checks
 * registration.
 */
using Autodesk.AutoCAD.Runtime;
using WPF.UiConfigure;

namespace TortaFen.CADCmd
{
    public class CADCmdParameter : CADCmdBase
    {
        [CommandMethod("SBZ")]
        public void CmdShowPipeStandard()
        {
            WinPipeStandard cl = new WinPipeStandard();
            cl.ShowDialog();
        }

        [CommandMethod("STC")]
        public void CmdShowPipeTypeColour()
        {
            WinPipeTypeColour cl = new WinPipeTypeColour();
            cl.ShowDialog();
        }

        [CommandMethod("SPB")]
        public void CmdShowPointBlock()
        {
            WinPointBlock cl = new WinPointBlock();
            cl.ShowDialog();
        }

        [CommandMethod("SPS")]
        public void CmdShowPipeSelectList()
        {
            WinPipeSelectList cl = new WinPipeSelectList();
            cl.ShowDialog();
        }

    }
}
