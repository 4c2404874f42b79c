// Stand-in for the host CAD system's API (namespace Autodesk.AutoCAD.Colors): true colours with
// value equality, and transparency. Not the host itself.
namespace Autodesk.AutoCAD.Colors
{
    public sealed class Color
    {
        private Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            return new Color(red, green, blue);
        }

        public static Color FromColor(System.Drawing.Color color)
        {
            return new Color(color.R, color.G, color.B);
        }

        public override bool Equals(object obj)
        {
            Color other = obj as Color;
            return other != null && other.Red == Red && other.Green == Green && other.Blue == Blue;
        }

        public override int GetHashCode()
        {
            return (Red << 16) | (Green << 8) | Blue;
        }

        public static bool operator ==(Color left, Color right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !(left == right);
        }
    }

    public struct Transparency
    {
        public Transparency(byte alpha) : this()
        {
            Alpha = alpha;
        }

        public byte Alpha { get; private set; }
    }
}
