/*
 * Asks on the command line for a non-negative number, offering a default, and returns that default
 * whenever the prompt does not end with OK.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace TortaFen.CADEntity
{
    public class CADGetInfo
    {
        public static double GetValue(string defaultText = "请输入数值", double defaultValue = 1)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptDoubleOptions pdo = new PromptDoubleOptions("\n" + defaultText);
            // The editor refuses negative input and prompts again instead of returning it.
            pdo.AllowNegative = false;
            pdo.DefaultValue = defaultValue;
            PromptDoubleResult pdr = ed.GetDouble(pdo);
            if (pdr.Status == PromptStatus.OK)
            {
                return pdr.Value;
            }
            return defaultValue;
        }
    }
}
