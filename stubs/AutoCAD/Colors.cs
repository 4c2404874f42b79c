// Stand-in for the host CAD system's API (namespace Autodesk.AutoCAD.Colors): true colours with
// value equality, and transparency. Not the host itself.
namespace Autodesk.AutoCAD.Colors
{
    public sealed class Color
    {
        private readonly byte m_Red, m_Green, m_Blue;

        private Color(byte red, byte green, byte blue)
        {
            m_Red = red;
            m_Green = green;
            m_Blue = blue;
        }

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
            return !ReferenceEquals(other, null) && other.m_Red == m_Red && other.m_Green == m_Green && other.m_Blue == m_Blue;
        }

        public override int GetHashCode()
        {
            return (m_Red << 16) | (m_Green << 8) | m_Blue;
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
        /// <summary>
        /// The alpha is stored but cannot be read back in this stub, unlike AutoCAD's Transparency,
        /// which exposes it as Alpha.
        /// </summary>
        private readonly byte m_Alpha;

        public Transparency(byte alpha)
        {
            m_Alpha = alpha;
        }
    }
}
