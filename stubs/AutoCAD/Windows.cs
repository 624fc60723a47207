// Stand-in for AutoCAD's .NET API: palette sets and the status bar (Autodesk.AutoCAD.Windows).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.Windows
{
    public enum DockSides
    {
        None = 0,
        Left = 0x1000,
        Right = 0x2000
    }

    /// <summary>
    /// 选项板集：保存设置的属性和加入的控件（控件类型为 object，替身不引用 WPF）
    /// </summary>
    public class PaletteSet
    {
        private readonly List<KeyValuePair<string, object>> visuals = new List<KeyValuePair<string, object>>();

        public PaletteSet(string name)
        {
            Name = name;
        }

        internal string Name { get; }
        public System.Drawing.Size Size { get; set; }
        public bool Visible { get; set; }
        public DockSides Dock { get; set; }
        public bool KeepFocus { get; set; }

        /// <summary>
        /// Only appends the name and control to a list; nothing is created or shown, unlike
        /// AutoCAD, which hosts the WPF element in a new palette.
        /// </summary>
        public void AddVisual(string name, object control)
        {
            visuals.Add(new KeyValuePair<string, object>(name, control));
        }
    }

    /// <summary>
    /// 状态栏
    /// </summary>
    public class StatusBar
    {
        internal StatusBar()
        {
        }

        public PaneCollection Panes { get; } = new PaneCollection();
    }

    /// <summary>
    /// 状态栏窗格集合：应用程序状态栏的 20 个窗格
    /// </summary>
    public class PaneCollection
    {
        private readonly Pane[] panes = Enumerable.Range(0, 20).Select(i => new Pane()).ToArray();

        internal PaneCollection()
        {
        }

        public Pane this[int index]
        {
            get { return panes[index]; }
        }
    }

    /// <summary>
    /// 状态栏窗格
    /// </summary>
    public class Pane
    {
        public string Text { get; set; } = "";
    }
}
