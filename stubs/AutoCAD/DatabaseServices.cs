// Stand-in for the host CAD system's API (namespace Autodesk.AutoCAD.DatabaseServices): a drawing
// database held in memory, with the objects, tables, transactions, extended data and unit factors
// that the plug-in calls. Not the host itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The length units, numbered as the drawing's INSUNITS setting numbers them.
    /// </summary>
    public enum UnitsValue
    {
        Undefined, Inches, Feet, Miles, Millimeters, Centimeters, Meters, Kilometers, MicroInches, Mils, Yards,
        Angstroms, Nanometers, Microns, Decimeters, Dekameters, Hectometers, Gigameters, Astronomical, LightYears, Parsecs
    }

    public enum OpenMode { ForRead, ForWrite }

    public enum DxfCode { LayerName = 8 }

    public enum HatchPatternType { PreDefined }

    public enum HatchLoopTypes { Outermost }

    public enum ContentType { NoneContent }

    public static class UnitsConverter
    {
        // Metres in one unit, in the order of UnitsValue. Undefined counts as unitless.
        private static readonly double[] s_Metres =
        {
            1, 0.0254, 0.3048, 1609.344, 0.001, 0.01, 1, 1000, 0.0254e-6, 0.0254e-3, 0.9144,
            1e-10, 1e-9, 1e-6, 0.1, 10, 100, 1e9, 1.495978707e11, 9.4607304725808e15, 3.0856775814913673e16
        };

        public static double GetConversionFactor(UnitsValue from, UnitsValue to)
        {
            if (from == UnitsValue.Undefined || to == UnitsValue.Undefined)
                return 1;
            return s_Metres[(int)from] / s_Metres[(int)to];
        }
    }

    /// <summary>
    /// Plain type: the plug-in only names it in an alias.
    /// </summary>
    public class Value
    {
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        private readonly long m_Value;

        public ObjectId(IntPtr value)
        {
            m_Value = value.ToInt64();
        }

        internal ObjectId(long value)
        {
            m_Value = value;
        }

        public long OldId { get { return m_Value; } }

        public bool Equals(ObjectId other)
        {
            return m_Value == other.m_Value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId && Equals((ObjectId)obj);
        }

        public override int GetHashCode()
        {
            return m_Value.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + m_Value + ")";
        }
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> m_Ids;

        public ObjectIdCollection()
        {
            m_Ids = new List<ObjectId>();
        }

        public ObjectIdCollection(ObjectId[] ids)
        {
            m_Ids = new List<ObjectId>(ids);
        }

        public int Count { get { return m_Ids.Count; } }

        public int Add(ObjectId id)
        {
            m_Ids.Add(id);
            return m_Ids.Count - 1;
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return m_Ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DBObjectCollection : IEnumerable<DBObject>
    {
        private readonly List<DBObject> m_Objects = new List<DBObject>();

        public int Count { get { return m_Objects.Count; } }

        internal void Add(DBObject obj)
        {
            m_Objects.Add(obj);
        }

        public IEnumerator<DBObject> GetEnumerator()
        {
            return m_Objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) : this()
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; private set; }
        public object Value { get; private set; }
    }

    public class ResultBuffer : IDisposable
    {
        private readonly TypedValue[] m_Values;

        public ResultBuffer(params TypedValue[] values)
        {
            m_Values = (TypedValue[])values.Clone();
        }

        internal TypedValue[] AsArray()
        {
            return (TypedValue[])m_Values.Clone();
        }

        public ResultBufferEnumerator GetEnumerator()
        {
            return new ResultBufferEnumerator(m_Values);
        }

        public void Dispose()
        {
        }
    }

    public class ResultBufferEnumerator
    {
        private readonly TypedValue[] m_Values;
        private int m_Index = -1;

        internal ResultBufferEnumerator(TypedValue[] values)
        {
            m_Values = values;
        }

        public TypedValue Current { get { return m_Values[m_Index]; } }

        public bool MoveNext()
        {
            return ++m_Index < m_Values.Length;
        }
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) : this()
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        internal static Extents3d? Of(IEnumerable<Point3d> points)
        {
            List<Point3d> list = points.ToList();
            if (list.Count == 0)
                return null;
            return new Extents3d(
                new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }
    }

    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public class ObjectErasedEventArgs : EventArgs
    {
        public ObjectErasedEventArgs(bool erased)
        {
            Erased = erased;
        }

        /// <summary>
        /// true when the object was erased, false when an erase was undone.
        /// </summary>
        public bool Erased { get; private set; }
    }

    public class Database
    {
        private readonly Dictionary<long, DBObject> m_Objects = new Dictionary<long, DBObject>();
        private readonly List<SymbolTable> m_Tables = new List<SymbolTable>();
        private readonly BlockTableRecord m_ModelSpace = new BlockTableRecord();
        private long m_NextId = 1000;

        public Database()
        {
            Insunits = UnitsValue.Millimeters;
            TransactionManager = new TransactionManager(this);
            BlockTable blocks = new BlockTable();
            LayerTable layers = new LayerTable();
            BlockTableId = AddTable(blocks);
            LayerTableId = AddTable(layers);
            RegAppTableId = AddTable(new RegAppTable());
            // Only model space is made in this stub; a new drawing in AutoCAD also has a
            // paper-space block.
            m_ModelSpace.Name = BlockTableRecord.ModelSpace;
            blocks.Add(m_ModelSpace);
            LayerTableRecord layer0 = new LayerTableRecord();
            layer0.Name = "0";
            layers.Add(layer0);
        }

        public UnitsValue Insunits { get; set; }
        public TransactionManager TransactionManager { get; private set; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }

        internal IEnumerable<Entity> ModelSpaceEntities { get { return m_ModelSpace.Entities; } }

        private ObjectId AddTable(SymbolTable table)
        {
            m_Tables.Add(table);
            return Add(table);
        }

        internal ObjectId Add(DBObject obj)
        {
            obj.Database = this;
            obj.ObjectId = new ObjectId(m_NextId++);
            m_Objects[obj.ObjectId.OldId] = obj;
            return obj.ObjectId;
        }

        /// <summary>
        /// Takes an object out of the drawing again, as when the transaction that added it ends
        /// without a commit.
        /// </summary>
        internal void Remove(DBObject obj)
        {
            m_Objects.Remove(obj.ObjectId.OldId);
            m_ModelSpace.Entities.Remove(obj as Entity);
            foreach (SymbolTable table in m_Tables)
                table.Forget(obj.ObjectId);
        }

        internal DBObject Find(ObjectId id)
        {
            DBObject obj;
            m_Objects.TryGetValue(id.OldId, out obj);
            return obj;
        }
    }

    public class TransactionManager
    {
        private readonly Database m_Database;
        private readonly List<Transaction> m_Open = new List<Transaction>();

        internal TransactionManager(Database database)
        {
            m_Database = database;
        }

        public Transaction StartTransaction()
        {
            Transaction transaction = new Transaction(m_Database, this);
            m_Open.Add(transaction);
            return transaction;
        }

        /// <summary>
        /// Does nothing in this stub; in AutoCAD it queues the changed objects for a screen update.
        /// </summary>
        public void QueueForGraphicsFlush()
        {
        }

        /// <summary>
        /// A committed transaction inside another hands what it added on to the outer one, so
        /// the outer one's abort drops it too.
        /// </summary>
        internal void End(Transaction transaction, bool committed)
        {
            int index = m_Open.IndexOf(transaction);
            m_Open.RemoveAt(index);
            // Abort only takes back objects added in the transaction in this stub; changed
            // properties, xdata and erasures of existing objects stay, whereas AutoCAD's abort
            // undoes them too.
            if (committed && index > 0)
                m_Open[index - 1].Added.AddRange(transaction.Added);
            else if (!committed)
                foreach (DBObject obj in transaction.Added)
                    m_Database.Remove(obj);
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Database m_Database;
        private readonly TransactionManager m_Manager;
        private bool m_Ended;

        internal Transaction(Database database, TransactionManager manager)
        {
            m_Database = database;
            m_Manager = manager;
            Added = new List<DBObject>();
        }

        internal List<DBObject> Added { get; private set; }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return GetObject(id, mode, false, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return GetObject(id, mode, openErased, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            // The open mode and the locked-layer flag are ignored in this stub, so an object got
            // for read can be changed freely; AutoCAD throws when an object opened for read is
            // modified.
            DBObject obj = m_Database.Find(id);
            if (obj == null)
                throw new Runtime.Exception("eInvalidInput: no object " + id);
            if (obj.IsErased && !openErased)
                throw new Runtime.Exception("eWasErased: " + id);
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
                Added.Add(obj);
        }

        public void Commit()
        {
            End(true);
        }

        public void Abort()
        {
            End(false);
        }

        public void Dispose()
        {
            End(false);
        }

        private void End(bool committed)
        {
            if (m_Ended)
                return;
            m_Ended = true;
            m_Manager.End(this, committed);
        }
    }

    public abstract class DBObject
    {
        private TypedValue[] m_XData;

        public ObjectId ObjectId { get; internal set; }
        public ObjectId Id { get { return ObjectId; } }
        public bool IsErased { get; private set; }
        internal Database Database { get; set; }

        public event ObjectErasedEventHandler Erased;

        /// <summary>
        /// Each read gives a new buffer with what was last set.
        /// </summary>
        public ResultBuffer XData
        {
            get { return m_XData == null ? null : new ResultBuffer(m_XData); }
            set { m_XData = value == null ? null : value.AsArray(); }
        }

        public void Erase()
        {
            Erase(true);
        }

        /// <summary>
        /// true erases the object, false brings it back (as an undo does); either raises Erased
        /// with it as sender.
        /// </summary>
        public void Erase(bool erasing)
        {
            if (erasing == IsErased)
                return;
            IsErased = erasing;
            if (Erased != null)
                Erased(this, new ObjectErasedEventArgs(erasing));
        }

        /// <summary>
        /// Does nothing in this stub, as open modes are not tracked; in AutoCAD it turns a
        /// read-open object into a write-open one.
        /// </summary>
        public void UpgradeOpen()
        {
        }
    }

    public abstract class Entity : DBObject
    {
        protected Entity()
        {
            Layer = "0";
            Visible = true;
        }

        public string Layer { get; set; }
        public Color Color { get; set; }
        public Transparency Transparency { get; set; }
        public bool Visible { get; set; }

        public virtual Extents3d? Bounds { get { return null; } }

        /// <summary>
        /// Takes nothing from the drawing in this stub: the constructor's layer "0" stays and Color
        /// stays null, while AutoCAD applies the drawing's current layer, colour and other
        /// settings.
        /// </summary>
        public void SetDatabaseDefaults()
        {
        }
    }

    public class Polyline : Entity
    {
        private readonly List<Point2d> m_Vertices = new List<Point2d>();

        public Polyline(int vertices)
        {
        }

        public bool Closed { get; set; }
        public Vector3d Normal { get; set; }

        /// <summary>
        /// The bulge and widths are dropped in this stub, so every segment is straight for Bounds,
        /// Area and Contains; AutoCAD keeps them for each vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d point, double bulge, double startWidth, double endWidth)
        {
            m_Vertices.Insert(index, point);
        }

        public override Extents3d? Bounds
        {
            get { return Extents3d.Of(m_Vertices.Select(v => new Point3d(v.X, v.Y, 0))); }
        }

        internal double Area
        {
            get
            {
                double twice = 0;
                for (int i = 0; i < m_Vertices.Count; i++)
                {
                    Point2d a = m_Vertices[i], b = m_Vertices[(i + 1) % m_Vertices.Count];
                    twice += a.X * b.Y - b.X * a.Y;
                }
                return Math.Abs(twice) / 2;
            }
        }

        /// <summary>
        /// Even-odd test of the point against the outline.
        /// </summary>
        internal bool Contains(Point3d point)
        {
            bool inside = false;
            for (int i = 0, j = m_Vertices.Count - 1; i < m_Vertices.Count; j = i++)
            {
                Point2d a = m_Vertices[i], b = m_Vertices[j];
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }

        internal Polyline Copy()
        {
            Polyline copy = new Polyline(m_Vertices.Count);
            copy.m_Vertices.AddRange(m_Vertices);
            copy.Closed = true;
            copy.Normal = Normal;
            return copy;
        }
    }

    public class Circle : Entity
    {
        public Point3d Center { get; set; }
        public double Radius { get; set; }

        public override Extents3d? Bounds
        {
            get
            {
                return new Extents3d(
                    new Point3d(Center.X - Radius, Center.Y - Radius, Center.Z),
                    new Point3d(Center.X + Radius, Center.Y + Radius, Center.Z));
            }
        }
    }

    public class Hatch : Entity
    {
        private readonly List<ObjectId> m_Loop = new List<ObjectId>();

        public bool Associative { get; set; }
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Every hatch here is a plain fill: nothing is drawn, so the pattern is not kept.
        /// </summary>
        public void SetHatchPattern(HatchPatternType type, string name)
        {
        }

        public void AppendLoop(HatchLoopTypes type, ObjectIdCollection ids)
        {
            m_Loop.AddRange(ids);
        }

        /// <summary>
        /// Computes nothing in this stub, whereas AutoCAD builds the hatch's geometry here; Bounds
        /// come from the loop entities instead.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
        }

        /// <summary>
        /// The extents of the loop's entities; null for a hatch with no loop.
        /// </summary>
        public override Extents3d? Bounds
        {
            get
            {
                return Extents3d.Of(m_Loop
                    .Select(id => Database == null ? null : Database.Find(id) as Entity)
                    .Where(entity => entity != null && entity.Bounds.HasValue)
                    .SelectMany(entity => new[] { entity.Bounds.Value.MinPoint, entity.Bounds.Value.MaxPoint }));
            }
        }
    }

    public class MLeader : Entity
    {
        private readonly List<List<Point3d>> m_Lines = new List<List<Point3d>>();

        public ContentType ContentType { get; set; }
        public double ArrowSize { get; set; }

        public int AddLeaderLine(Point3d point)
        {
            m_Lines.Add(new List<Point3d> { point });
            return m_Lines.Count - 1;
        }

        public void AddFirstVertex(int leaderLineIndex, Point3d point)
        {
            m_Lines[leaderLineIndex].Insert(0, point);
        }

        public override Extents3d? Bounds
        {
            get { return Extents3d.Of(m_Lines.SelectMany(line => line)); }
        }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public abstract class SymbolTable : DBObject
    {
        private readonly Dictionary<string, ObjectId> m_Records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Has(string name)
        {
            return m_Records.ContainsKey(name);
        }

        /// <summary>
        /// A record whose name is already in the table silently replaces it in the lookup in this
        /// stub, while AutoCAD throws a duplicate-record-name error; AutoCAD also needs the table
        /// open for write, which is not checked here.
        /// </summary>
        public ObjectId Add(SymbolTableRecord record)
        {
            Database.Add(record);
            m_Records[record.Name] = record.ObjectId;
            return record.ObjectId;
        }

        /// <summary>
        /// A name not in the table throws KeyNotFoundException in this stub, unlike AutoCAD, which
        /// throws its own Runtime.Exception for a missing key.
        /// </summary>
        public ObjectId this[string name]
        {
            get { return m_Records[name]; }
        }

        internal void Forget(ObjectId id)
        {
            foreach (string name in m_Records.Where(pair => pair.Value.Equals(id)).Select(pair => pair.Key).ToList())
                m_Records.Remove(name);
        }
    }

    public class BlockTable : SymbolTable
    {
    }

    public class BlockTableRecord : SymbolTableRecord
    {
        public const string ModelSpace = "*Model_Space";

        internal readonly List<Entity> Entities = new List<Entity>();

        public UnitsValue Units { get; set; }

        /// <summary>
        /// An entity already in a database is added again under a new ObjectId in this stub and
        /// listed twice in the record; AutoCAD refuses it with an already-in-database error.
        /// </summary>
        public ObjectId AppendEntity(Entity entity)
        {
            Database.Add(entity);
            Entities.Add(entity);
            return entity.ObjectId;
        }
    }

    public class LayerTable : SymbolTable
    {
    }

    public class LayerTableRecord : SymbolTableRecord
    {
    }

    public class RegAppTable : SymbolTable
    {
    }

    public class RegAppTableRecord : SymbolTableRecord
    {
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>
    /// The plug-in only imports this namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
