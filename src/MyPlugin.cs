/*
 * A second extension-application class whose load and unload hooks are both empty, so it adds no
 * behaviour of its own.
 */
namespace AutoCADPelneren
{
    using System.Windows;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.ApplicationServices;
    using System.Windows.Forms;

    public class MyPlugin : IExtensionApplication
    {
        void IExtensionApplication.Initialize()
        {
        }
        void IExtensionApplication.Terminate()
        {
        }

    }

}
