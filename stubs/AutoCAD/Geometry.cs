// Stand-in for the host CAD system's API (namespace Autodesk.AutoCAD.Geometry): the points,
// vectors and planes the plug-in calls. Not the host itself.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
    }

    public struct Point2d
    {
        public Point2d(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d zAxis) : this()
        {
            Origin = origin;
            Zaxis = zAxis;
        }

        public Point3d Origin { get; private set; }
        public Vector3d Zaxis { get; private set; }
    }

    /// <summary>
    /// Only the world coordinate system is held: origin 0,0,0 with Z up.
    /// </summary>
    public struct Matrix3d
    {
        public CoordinateSystem3d CoordinateSystem3d
        {
            get { return new CoordinateSystem3d(new Point3d(), new Vector3d(0, 0, 1)); }
        }
    }

    public class Plane
    {
        public Plane(Point3d origin, Vector3d normal)
        {
            Normal = normal;
        }

        public Vector3d Normal { get; private set; }
    }
}
