// Stand-in for the host CAD system's API (namespace Autodesk.AutoCAD.Internal). There is no
// drawing view or screen here, so focusing and flushing graphics do nothing.
namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        public static void SetFocusToDwgView()
        {
        }

        public static void FlushGraphics()
        {
        }
    }
}
