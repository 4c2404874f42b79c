// Stand-in for the host CAD system's API (namespaces Autodesk.AutoCAD.Windows and
// Autodesk.Windows): the palette set and the ribbon, as plain classes that hold what the plug-in
// puts in them. Nothing is drawn. Not the host itself.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Windows
{
    public enum DockSides
    {
        None,
        Left
    }

    public class PaletteSet
    {
        private readonly List<KeyValuePair<string, System.Windows.Forms.Control>> m_Palettes = new List<KeyValuePair<string, System.Windows.Forms.Control>>();

        public PaletteSet(string name, Guid id)
        {
        }

        public bool KeepFocus { get; set; }
        public bool Visible { get; set; }
        public DockSides Dock { get; set; }
        public int Count { get { return m_Palettes.Count; } }

        public void Add(string name, System.Windows.Forms.Control control)
        {
            m_Palettes.Add(new KeyValuePair<string, System.Windows.Forms.Control>(name, control));
        }

        public void Remove(int index)
        {
            m_Palettes.RemoveAt(index);
        }

        /// <summary>
        /// Nothing is drawn here, so the size is not kept.
        /// </summary>
        public void SetSize(System.Drawing.Size size)
        {
        }

        public void Close()
        {
            Visible = false;
        }
    }
}

namespace Autodesk.AutoCAD.Windows.Data
{
    /// <summary>
    /// The plug-in only imports this namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        private static readonly RibbonControl s_Ribbon = new RibbonControl();

        public static RibbonControl Ribbon { get { return s_Ribbon; } }
    }

    public class RibbonControl
    {
        public RibbonControl()
        {
            Tabs = new List<RibbonTab>();
        }

        public List<RibbonTab> Tabs { get; private set; }
    }

    public class RibbonTab
    {
        public RibbonTab()
        {
            Panels = new List<RibbonPanel>();
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public List<RibbonPanel> Panels { get; private set; }
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public RibbonPanelSource()
        {
            Items = new List<RibbonItem>();
        }

        public string Title { get; set; }
        public List<RibbonItem> Items { get; private set; }
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public bool ShowText { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        public ICommand CommandHandler { get; set; }
    }
}
