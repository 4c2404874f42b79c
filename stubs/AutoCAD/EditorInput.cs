// Stand-in for the host CAD system's API (namespace Autodesk.AutoCAD.EditorInput): the command
// line. Points are typed on standard input as "x,y" or "x,y,z"; an empty line or the end of
// input cancels, as Esc does. Not the host itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel,
        Error
    }

    public class PromptPointOptions
    {
        public PromptPointOptions(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class PromptPointResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; private set; }
        public Point3d Value { get; private set; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] m_Ids;

        internal SelectionSet(ObjectId[] ids)
        {
            m_Ids = ids;
        }

        public ObjectId[] GetObjectIds()
        {
            return (ObjectId[])m_Ids.Clone();
        }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; private set; }
        public SelectionSet Value { get; private set; }
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] values)
        {
            Values = values;
        }

        internal TypedValue[] Values { get; private set; }
    }

    public class Editor
    {
        private readonly Database m_Database;

        internal Editor(Database database)
        {
            m_Database = database;
        }

        public Matrix3d CurrentUserCoordinateSystem
        {
            get { return new Matrix3d(); }
        }

        /// <summary>
        /// Writes the prompt and reads a point from standard input. Text that is not a point is
        /// refused and the prompt is asked again.
        /// </summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                Console.Write(options.Message);
                string line = Console.In.ReadLine();
                if (string.IsNullOrWhiteSpace(line))
                {
                    Console.WriteLine("*Cancel*");
                    return new PromptPointResult(PromptStatus.Cancel, new Point3d());
                }
                string[] parts = line.Split(',');
                double[] values = new double[3];
                bool valid = parts.Length == 2 || parts.Length == 3;
                for (int i = 0; valid && i < parts.Length; i++)
                    valid = double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
                if (valid)
                    return new PromptPointResult(PromptStatus.OK, new Point3d(values[0], values[1], values[2]));
                Console.WriteLine("Invalid point.");
            }
        }

        /// <summary>
        /// Selects the model-space entities that are not erased and match every filter entry
        /// (only the layer name, code 8, is known). Error when nothing matches.
        /// </summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            ObjectId[] ids = m_Database.ModelSpaceEntities
                .Where(entity => !entity.IsErased && filter.Values.All(value => value.TypeCode != (short)DxfCode.LayerName || Equals(entity.Layer, value.Value)))
                .Select(entity => entity.ObjectId)
                .ToArray();
            if (ids.Length == 0)
                return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        /// <summary>
        /// No selection is kept between commands here, so there is never a previous one.
        /// </summary>
        public PromptSelectionResult SelectPrevious()
        {
            return new PromptSelectionResult(PromptStatus.Error, null);
        }

        /// <summary>
        /// Returns a copy, not yet in the database, of the smallest closed polyline in model space
        /// whose outline holds the point; an empty collection when none does.
        /// </summary>
        public DBObjectCollection TraceBoundary(Point3d seedPoint, bool detectIslands)
        {
            DBObjectCollection result = new DBObjectCollection();
            Polyline smallest = m_Database.ModelSpaceEntities.OfType<Polyline>()
                .Where(polyline => !polyline.IsErased && polyline.Closed && polyline.Contains(seedPoint))
                .OrderBy(polyline => polyline.Area)
                .FirstOrDefault();
            if (smallest != null)
                result.Add(smallest.Copy());
            return result;
        }
    }
}
