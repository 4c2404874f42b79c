/*
 * Manages one shared palette set, created on first use and docked on the left, that shows a single
 * tab at a time. There is one overload for WinForms controls and one for WPF controls, which are
 * wrapped in an ElementHost. ClosePallete closes the set and drops it, so the next add builds a
 * new one.
 */
namespace AutoCADPelneren
{
    using System;
    using System.Windows.Forms;
    using Autodesk.AutoCAD.Windows;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;

    public class Pallete
    {
        /// <summary>
        /// Shared by every call; null means no palette set is open.
        /// </summary>
        private static PaletteSet m_PalleteSet;

        /// <summary>
        /// Private so the class is only used through its static methods.
        /// </summary>
        private Pallete(){ }
        public static void AddPallete(System.Windows.Forms.Control ct, string tabName)
        {
            try
            {
                if (m_PalleteSet == null)
                {
                    // The fixed GUID lets AutoCAD recognise this palette set and restore its
                    // layout between sessions.
                    m_PalleteSet = new PaletteSet("PelneRen for AutoCad", new System.Guid("229E43DB-E76F-48F9-849A-CC8D726DF257"));
                }
                // Keeps only one tab, as the WPF overload does.
                if (m_PalleteSet.Count > 0)
                {
                    m_PalleteSet.Remove(0);
                }
                m_PalleteSet.Add(tabName, ct);
                m_PalleteSet.KeepFocus = true;
                m_PalleteSet.Visible = true;
                // WinForms tabs get a 380x300 size, while WPF tabs get 420x300.
                m_PalleteSet.SetSize(new System.Drawing.Size(380, 300));
                m_PalleteSet.Dock = DockSides.Left;
            }
            catch (System.Exception E)
            { 
            
            }
        }

        public static void AddPallete(System.Windows.Controls.Control ct, string tabName)
        {
            try
            {
                if (m_PalleteSet == null)
                {
                    m_PalleteSet = new PaletteSet("PelneRen for AutoCad", new System.Guid("229E43DB-E76F-48F9-849A-CC8D726DF257"));
                }
                m_PalleteSet.KeepFocus = true;
                m_PalleteSet.Visible = true;          

                if (m_PalleteSet.Count > 0)
                {
                    m_PalleteSet.Remove(0);
                }
                // The palette set holds WinForms controls, so the WPF control is hosted in an
                // ElementHost that fills the tab.
                System.Windows.Forms.Integration.ElementHost elementHost1 = new System.Windows.Forms.Integration.ElementHost();
                elementHost1.AutoSize = true;
                elementHost1.Dock = DockStyle.Fill;
                elementHost1.Child = ct;
                m_PalleteSet.Add(tabName, elementHost1);
                m_PalleteSet.SetSize(new System.Drawing.Size(420, 300));
                m_PalleteSet.Dock = DockSides.Left;
            }
            catch (System.Exception Ex)
            {

            }
        }
        public static void ClosePallete()
        {
            try
            {
                if (m_PalleteSet != null)
                {
                    m_PalleteSet.Close();
                    // Dropping the reference makes the next AddPallete create a fresh set.
                    m_PalleteSet = null;
                }
            }
            catch (System.Exception ex)
            {
                // Cleared even when Close throws, so a broken set is never reused.
                m_PalleteSet = null;
            }
        }
    }
}
