/*
 * Lets a user place PelneRen components in model space, either by picking two opposite corners or
 * by picking a point inside an existing closed boundary, and turns each pick into a solid hatch
 * bound to a new component object. AttachEvent repeats the chosen prompt until it stops returning
 * OK. In corner mode the first pick leaves a small red circle-and-hatch marker, held in m_obj1 and
 * m_acHatch, which the second pick replaces with a rectangle. ChoseObject builds the component
 * from ComponentCreated and copies height and type-specific values from the static
 * DuplicateTheComponentValues template, and racks also get a flow-direction leader. For a rack
 * row, addDuplicateEntity then copies the first rack along DuplicateFlowDirection and binds the
 * row to a loopless hatch, while ObjectErasedEventHandler takes erased hatches back out of the
 * component document.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Internal;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Utility;
using Exception = System.Exception;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace AutoCADPelneren
{
    /// <summary>
    /// Drives interactive creation of PelneRen components in model space: collects points or an
    /// inner point from the editor, builds a solid hatch on the PelneRenForAutoCAD layer, binds it
    /// to a new component and raises ObjectCreated. A single shared instance is obtained through
    /// Instance().
    /// </summary>
    public class CreateModeCommand
    {
        /// <summary>
        /// Hatches, rectangles, markers and leaders made here are put on this layer.
        /// CreatePelneRenLayer adds the layer to the drawing the first time it is needed.
        /// </summary>
        private const string sLayerName = "PelneRenForAutoCAD";
        public const string layerName = sLayerName;
        /// <summary>
        /// Shared instance, assigned only by Instance() and only after the length conversion factor
        /// has been read.
        /// </summary>
        private static CreateModeCommand m_Insatance;

        public delegate void AttachOcurringEvent();
        public delegate void CreateModeOver();
        /// <summary>
        /// Raised with each new component, and with the whole rack row once its copies have been
        /// added. It is static, so a subscriber sees creations from any caller.
        /// </summary>
        public static event ObjectCreate ObjectCreated;
        public delegate void ObjectCreate(PelneRenForAutoCADComponent comp);
        /// <summary>
        /// The constructor subscribes CreateModeCommand_AttachAllevent, so invoking this event
        /// starts the prompt loop in AttachEvent.
        /// </summary>
        public event AttachOcurringEvent AttachAllevent;
        /// <summary>
        /// Raised when the prompt loop ends with Cancel, after ChoseCreationMode has been set back
        /// to None.
        /// </summary>
        public event CreateModeOver m_ModeOver;



        /// <summary>
        /// Marker circle for the first corner in Drawing mode. Null means the next pick is a first
        /// corner; otherwise the next pick completes a rectangle. Its hatch is kept in m_acHatch.
        /// </summary>
        Circle m_obj1 = null;

        public static Control m_Editor;

        /// <summary>
        /// Factor between the drawing's insertion units and meters. It stays 0.0 until the first
        /// successful call to Instance().
        /// </summary>
        public static double converSionFactorforLength = 0.0;

        /// <summary>
        /// Template for new components. ChoseObject reads its BoundsMax.Y for every type except
        /// Room, and copies type-specific values when the template has the same type. If it is
        /// null, ChoseObject returns null and the creation that asked for it fails and is rolled
        /// back.
        /// </summary>
        public static PelneRenForAutoCADComponent DuplicateTheComponentValues = null;
        /// <summary>
        /// Direction in which addDuplicateEntity lays out the copies of a rack row's first rack.
        /// </summary>
        public static FlowDirectionType DuplicateFlowDirection;
        /// <summary>
        /// Total number of racks wanted in a rack row, the first one included. See the loop in
        /// addDuplicateEntity.
        /// </summary>
        public static int DuplicateCopy = 0;

        /// <summary>
        /// Rack row being built. ChoseObject sets it for the RackRow type, and each pick clears it
        /// first. While it is set, new racks take its heat load and flow direction and are added to
        /// it.
        /// </summary>
        public PelneRenForAutoCADRackRow LastGenerateRackRow = null;

        /// <summary>
        /// Starts the prompt loop through AttachAllevent, which the constructor wires to
        /// AttachEvent.
        /// </summary>
        public void InvokeAllAttachedEvent()
        {
            AttachAllevent.Invoke();
        }

        /// <summary>
        /// Hatch of the marker made by the latest AddHatch call. erase removes it together with
        /// whatever circle it is given, so erase must follow the AddHatch call whose marker it
        /// removes.
        /// </summary>
        private Hatch m_acHatch = null;

        public ComponentTypes ComponentCreated { get; set; }
        public ChoseSelectionMode ChoseCreationMode { get; set; }

        /// <summary>
        /// Private, so Instance() is the only way to obtain an object.
        /// </summary>
        private CreateModeCommand()
        {
            AttachAllevent += CreateModeCommand_AttachAllevent;
            ChoseCreationMode = ChoseSelectionMode.None;
        }

        /// <summary>
        /// Returns null on any failure, for example when there is no active document. No instance
        /// is cached in that case, so the next call tries again. Callers must check for null.
        /// </summary>
        public static CreateModeCommand Instance()
        {
            try
            {
                if (m_Insatance == null)
                {
                    // The factor is read first, so an instance is kept only once it has been read.
                    converSionFactorforLength = UnitsConverter.GetConversionFactor(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Insunits, Autodesk.AutoCAD.DatabaseServices.UnitsValue.Meters);
                    m_Insatance = new CreateModeCommand();
                }
                return m_Insatance;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Ribbon entry: starts the creation loop for the chosen component type and mode, as the
        /// creation-mode buttons do.
        /// </summary>
        public void Run()
        {
            AttachEvent();
        }

        /// <summary>
        /// Drawing mode asks for corners; any other mode, None included, traces boundaries around
        /// picked points. Each pass handles one pick. Only a Cancel status resets the mode and
        /// raises m_ModeOver. Any other status that is not OK, such as Error from a failed trace,
        /// ends the loop but leaves the mode unchanged.
        /// </summary>
        public void AttachEvent()
        {
            try
            {
                Utils.SetFocusToDwgView();

                if (ChoseCreationMode == ChoseSelectionMode.Drawing)
                {
                    PromptStatus status = PromptStatus.OK;
                    while(status== PromptStatus.OK)
                    {
                        status = startDiagonalOpposite();
                    }
                    if (status== PromptStatus.Cancel)
                    {
                        // Cancelling between the two corner picks leaves a marker in the drawing,
                        // and it is removed here.
                        if (m_obj1 != null)
                        {
                            erase(m_obj1);
                            m_obj1 = null;
                        }
                        ChoseCreationMode = ChoseSelectionMode.None;
                        m_ModeOver.Invoke();

                    }
                }
                else
                {
                    PromptStatus status = PromptStatus.OK;
                    while (status == PromptStatus.OK)
                    {
                        status = TraceBoundaryAndHatch();
                    }
                    if (status == PromptStatus.Cancel)
                    {
                        ChoseCreationMode = ChoseSelectionMode.None;
                        m_ModeOver.Invoke();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Plan coordinates go into the component's X and Z. The component's Y, which the height
        /// checks use, keeps the value ChoseObject gave it. For example, (3, 8, 0) sets X = 3 and Z
        /// = 8.
        /// </summary>
        private void CopyValueInto(Point3d fromProint, PelneRenForAutoCADTripletComm intoPoint)
        {
            try
            {
                intoPoint.X = fromProint.X;
                intoPoint.Z = fromProint.Y;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called by the Escape key filter. It erases a pending corner marker only in Drawing mode,
        /// and does not change the mode or end the prompt loop.
        /// </summary>
        public void RemoveEvent()
        {
            try
            {
                if (ChoseCreationMode == ChoseSelectionMode.Drawing)
                {
                    if (m_obj1 != null)
                    {
                        erase(m_obj1);
                        m_obj1 = null;
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        public EventHandler Application_BeginQuit { get; set; }

        /// <summary>
        /// Draws the first-corner marker: a circle centred on (x, y, 0) with the radius from
        /// getRadiusValue, filled by a red hatch that is stored in m_acHatch. The model space Units
        /// are set to the drawing's Insunits. On failure it returns a new Circle that is not in the
        /// database.
        /// </summary>
        public Circle AddHatch(double x,double y)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                var unitValue = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Insunits;

                // The document must be locked because this is reached from a modeless UI context;
                // the lock is released with the transaction.
                using (doc.LockDocument())
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    CreatePelneRenLayer(acTrans);
                    BlockTableRecord block = GetBlockTableRecord(db, acTrans);
                    block.Units = unitValue;
                    Circle acCir = new Circle();
                    acCir.Center = new Point3d(x, y, 0);
                    acCir.Radius = getRadiusValue(unitValue);
                    acCir.Layer = sLayerName;
                    block.AppendEntity(acCir);
                    acTrans.AddNewlyCreatedDBObject(acCir, true);

                    ObjectIdCollection acObjIdColl = new ObjectIdCollection();
                    // The hatch loop refers to the circle by ObjectId, so the circle must be
                    // appended and added to the transaction before the hatch is built.
                    acObjIdColl.Add(acCir.ObjectId);
                    m_acHatch = CreateHatch(acObjIdColl, acTrans, true,false);
                    acTrans.Commit();
                    acTrans.Dispose();
                    return acCir;
                }
            }
            catch (Exception)
            {
                return new Circle();
            }

        }

        /// <summary>
        /// Gives 0.5 drawing units for every unit value.
        /// </summary>
        public double getRadiusValue(UnitsValue unitValue)
        {
            try
            {
                var radiusValue = 0.5;
                return radiusValue;
            }
            catch (Exception)
            {
                return 0;
            }
            
        }


        /// <summary>
        /// Builds a closed rectangular polyline, hatches it and binds the hatch to a new component
        /// from ChoseObject. It returns the hatch, or null when the height check rejects the
        /// component or an exception occurs; item is null only in the exception case.
        /// </summary>
        public Hatch AddHatchRectangle(Point3d lowerMostleft, Point3d upermostleft, Point3d lowerMostright, Point3d upermostright, out PelneRenForAutoCADComponent item)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                using (doc.LockDocument())
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    CreatePelneRenLayer(acTrans);
                    // Only the two diagonal corners are passed; createPolyline derives the other
                    // two vertices from them.
                    Polyline acPoly = createPolyline(lowerMostleft, upermostright, acTrans);
                    ObjectIdCollection acObjIdColl = new ObjectIdCollection();
                    acObjIdColl.Add(acPoly.ObjectId);
                    ObjectIdCollection acObjIdColl2 = acObjIdColl;
                    Hatch acHatch = CreateHatch(acObjIdColl2, acTrans);
                    // If ChoseObject returns null, the next line throws. The catch then returns
                    // null, and the transaction is disposed without Commit, so the polyline, hatch
                    // and layer are rolled back.
                    item = ChoseObject();
                    
                    // A component whose template height is zero or negative is rejected. It (for a
                    // rack row's first rack, the whole row) is taken out of the document again, and
                    // aborting undoes the polyline, hatch and layer created so far.
                    if (item.BoundsMax.Y - item.BoundsMin.Y <= 0)
                    {
                        MessageBox.Show("Please check height parameters");
                        PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(LastGenerateRackRow ?? item);
                        LastGenerateRackRow = null;
                        acTrans.Abort();
                        return null;
                    }
                    // The hatch's real extents replace the component's plan bounds; the Y values,
                    // which hold the height, are not touched.
                    CopyValueInto(acHatch.Bounds.Value.MinPoint, item.BoundsMin);
                    CopyValueInto(acHatch.Bounds.Value.MaxPoint, item.BoundsMax);
                    // The component keeps the hatch's OldId. The hatch carries the component, and
                    // the polyline carries the hatch id as a string, so each of them can be traced
                    // back to the other.
                    item.EntityID = acHatch.Id.OldId;
                    EntityManager.DumpObjectIntoEnity(acHatch,item);
                    EntityManager.DumpObjectIntoEnity(acPoly,acHatch.Id.OldId.ToString());
                    // Only racks get a flow-direction leader, and it is added in this same
                    // transaction.
                    if (item is PelneRenForAutoCADRack)
                    {
                        setFlowDirectionArrow(item as PelneRenForAutoCADRack, acHatch, acTrans);
                    }
                    // Subscribers are notified inside the open transaction, before Commit.
                    ObjectCreated.Invoke(item);
                    acTrans.Commit();
                    acTrans.Dispose();
                    return acHatch;

                }
            }
            catch (Exception)
            {
                item = null;
                return null;
            }
        }

        /// <summary>
        /// Vertices run lower-left, upper-left, upper-right, lower-right in the plane of the
        /// current UCS. For example, corners (0,0) and (10,4) give (0,0), (0,4), (10,4), (10,0).
        /// The polyline is appended to model space in the caller's transaction.
        /// </summary>
        private Polyline createPolyline(Point3d lowerMostleft, Point3d upermostright, Transaction acTrans)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            BlockTableRecord block = GetBlockTableRecord(db, acTrans);
            Point2d point2dlowerMostleft = new Point2d(lowerMostleft.X, lowerMostleft.Y);
            Point2d point2dUpermostleft = new Point2d(lowerMostleft.X, upermostright.Y);
            Point2d point2dUpermostright = new Point2d(upermostright.X, upermostright.Y);
            Point2d point2dlowerMostright = new Point2d(upermostright.X, lowerMostleft.Y);
            Polyline acPoly = new Polyline(4);
            Editor editor = doc.Editor;
            CoordinateSystem3d coordSys = editor.CurrentUserCoordinateSystem.CoordinateSystem3d;
            Plane plane = new Plane(coordSys.Origin, coordSys.Zaxis);
            acPoly.Normal = plane.Normal;
            acPoly.AddVertexAt(0, point2dlowerMostleft, 0, 0, 0);
            acPoly.AddVertexAt(1, point2dUpermostleft, 0, 0, 0);
            acPoly.AddVertexAt(2, point2dUpermostright, 0, 0, 0);
            acPoly.AddVertexAt(3, point2dlowerMostright, 0, 0, 0);
            acPoly.Closed = true;
            acPoly.Layer = sLayerName;
            block.AppendEntity(acPoly);
            acTrans.AddNewlyCreatedDBObject(acPoly, true);
            return acPoly;
        }

        /// <summary>
        /// Start of a horizontal arrow: one sixth of the width, rounded up, in from the left edge,
        /// at half the height, rounded up, above the bottom edge. With bounds of 0..12 by 0..12
        /// this gives (2, 6). With a width of 3 the inset is Ceiling(0.5) = 1.
        /// </summary>
        private static Point3d leaderStartVertexX(Entity entity)
        {
            double spaceseedXafterCut = Math.Ceiling(((entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 6));
            double spaceseedYafterCut = Math.Ceiling(((entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 2));
            double xp0 = entity.Bounds.Value.MinPoint.X + spaceseedXafterCut;
            double yp0 = entity.Bounds.Value.MinPoint.Y + spaceseedYafterCut;
            double zp0 = 0.0;
            Point3d p0 = new Point3d(xp0, yp0, zp0);
            return p0;
        }

        /// <summary>
        /// Mirror of leaderStartVertexX measured from the right edge. With bounds of 0..12 by 0..12
        /// this gives (10, 6), so the arrow spans the middle two thirds of the width.
        /// </summary>
        private static Point3d leaderEndVertexX(Entity entity)
        {
            double spaceseedXafterCut = Math.Ceiling(((entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 6));
            double spaceseedYafterCut = Math.Ceiling(((entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 2));
            double xp0 = entity.Bounds.Value.MaxPoint.X - spaceseedXafterCut;
            double yp0 = entity.Bounds.Value.MinPoint.Y + spaceseedYafterCut;
            double zp0 = 0.0;
            Point3d p0 = new Point3d(xp0, yp0, zp0);
            return p0;
        }

        /// <summary>
        /// Start of a vertical arrow: half the width (rounded up) in from the left edge, one sixth
        /// of the height (rounded up) up from the bottom edge. With bounds of 0..12 by 0..12 this
        /// gives (6, 2).
        /// </summary>
        private static Point3d leaderStartVertexY(Entity entity)
        {
            double spaceseedXafterCut = Math.Ceiling(((entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 2));
            double spaceseedYafterCut = Math.Ceiling(((entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 6));
            double xp0 = entity.Bounds.Value.MinPoint.X + spaceseedXafterCut;
            double yp0 = entity.Bounds.Value.MinPoint.Y + spaceseedYafterCut;
            double zp0 = 0.0;
            Point3d p0 = new Point3d(xp0, yp0, zp0);
            return p0;
        }

        /// <summary>
        /// Mirror of leaderStartVertexY measured from the top edge. With bounds of 0..12 by 0..12
        /// this gives (6, 10).
        /// </summary>
        private static Point3d leaderEndVertexY(Entity entity)
        {
            double spaceseedXafterCut = Math.Ceiling(((entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 2));
            double spaceseedYafterCut = Math.Ceiling(((entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 6));
            double xp0 = entity.Bounds.Value.MinPoint.X + spaceseedXafterCut;
            double yp0 = entity.Bounds.Value.MaxPoint.Y - spaceseedYafterCut;
            double zp0 = 0.0;
            Point3d p0 = new Point3d(xp0, yp0, zp0);
            return p0;
        }

        /// <summary>
        /// Erases the given circle and the hatch in m_acHatch in one locked transaction. If either
        /// cannot be read, the exception is swallowed and nothing is committed.
        /// </summary>
        public void erase(Circle circle)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document editingCurrentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = editingCurrentDoc.Database;

                using (editingCurrentDoc.LockDocument())
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    Circle cir = AutoCADPojo.GetAutoCADEntity(circle.Id, acTrans) as Circle;
                    Hatch hat = AutoCADPojo.GetAutoCADEntity(m_acHatch.Id, acTrans) as Hatch;
                    cir.Erase(true);
                    hat.Erase(true);

                    acTrans.Commit();
                    acTrans.Dispose();
                }
            }
            catch (Exception)
            {               
            }
        }

        /// <summary>
        /// Sizes the arrowhead from the smaller of width/6 and height/6. For bounds of 30 wide and
        /// 90 high this starts at 5. The leader has no text or block and runs between the inset
        /// points of the matching helper pair.
        /// </summary>
        private MLeader SetLeaderAccordingFlow(Entity entity, FlowDirectionType type)
        {
            int index = 0;
            double arrowSizeValue;
            if (((entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 6) > ((entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 6))
                arrowSizeValue = (entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 6;
            else arrowSizeValue = (entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 6;

            // Rounding applies only when the width is at least 6 and the height at least 72. The
            // size is then rounded up to the next multiple of 4, so 5 becomes 8 and 8 stays 8.
            if(((entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 6) >= 1 &&
                    ((entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 12) >= 6)
            {
                arrowSizeValue = Math.Ceiling(arrowSizeValue);
                while(arrowSizeValue % 4 != 0)
                {
                    arrowSizeValue++;
                }
            }
            else
            {
                // For smaller shapes the rounded-up sixths are compared but the unrounded value is
                // kept. When they tie, the height-based value wins: width 7 and height 8 give
                // ceilings of 2 and 2, so the size is 8/6 ≈ 1.33, not 7/6.
                if (Math.Ceiling((entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 6) >
                    Math.Ceiling((entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 6))
                    arrowSizeValue = (entity.Bounds.Value.MaxPoint.X - entity.Bounds.Value.MinPoint.X) / 6;
                else arrowSizeValue = (entity.Bounds.Value.MaxPoint.Y - entity.Bounds.Value.MinPoint.Y) / 6;
            }
            
            // Black, content-free leader on the PelneRen layer, so only the line and arrowhead
            // show.
            MLeader mld = new MLeader();
            mld.SetDatabaseDefaults();
            mld.Color = Color.FromColor(System.Drawing.Color.Black);
            mld.ContentType = ContentType.NoneContent;
            mld.Layer = sLayerName;

            // Positive directions run from the start helper point to the end helper point, and
            // Negative directions run the other way. Any other value leaves the leader with no
            // leader line, but it is still returned and appended.
            switch (type)
            {
                case FlowDirectionType.Positive_X:
                    index = mld.AddLeaderLine(leaderStartVertexX(entity));
                    mld.AddFirstVertex(index, leaderEndVertexX(entity));
                    mld.ArrowSize = arrowSizeValue;

                    break;
                case FlowDirectionType.Negative_X:
                    index = mld.AddLeaderLine(leaderEndVertexX(entity));
                    mld.AddFirstVertex(index, leaderStartVertexX(entity));
                    mld.ArrowSize = arrowSizeValue;
                    break;
                case FlowDirectionType.Positive_Y:
                    index = mld.AddLeaderLine(leaderStartVertexY(entity));
                    mld.AddFirstVertex(index, leaderEndVertexY(entity));
                    mld.ArrowSize = arrowSizeValue;
                    break;
                case FlowDirectionType.Negative_Y:
                    index = mld.AddLeaderLine(leaderEndVertexY(entity));
                    mld.AddFirstVertex(index, leaderStartVertexY(entity));
                    mld.ArrowSize = arrowSizeValue;
                    break;
                default:
                    break;
            }
            return mld;
        }

        /// <summary>
        /// X and Y are sorted independently, so two opposite corners given in any order describe
        /// the same rectangle, and Z is dropped. For example, (5,1) and (2,7) give lower-left
        /// (2,1), upper-left (2,7), upper-right (5,7) and lower-right (5,1). If an exception
        /// occurs, the ref outputs keep their incoming values.
        /// </summary>
        public void computeCornerPoints(Point3d point1, Point3d point2,ref Point3d upperleft, ref Point3d lowerleft, ref Point3d upperright, ref Point3d lowerright)
        {
            try
            {
                Point3d LowerMostPoint;
                Point3d UppermostPoint;
                Point3d RightMostPoint;
                Point3d LeftMostPoint;
                if (point1.X < point2.X)
                {
                    LeftMostPoint = point1;
                    RightMostPoint = point2;
                }
                else
                {
                    LeftMostPoint = point2;
                    RightMostPoint = point1;
                }

                if (point1.Y < point2.Y)
                {
                    LowerMostPoint = point1;
                    UppermostPoint = point2;
                }
                else
                {
                    LowerMostPoint = point2;
                    UppermostPoint = point1;
                }
                upperleft = new Point3d(LeftMostPoint.X, UppermostPoint.Y, 0);
                upperright = new Point3d(RightMostPoint.X, UppermostPoint.Y, 0);
                lowerleft = new Point3d(LeftMostPoint.X, LowerMostPoint.Y, 0);
                lowerright = new Point3d(RightMostPoint.X, LowerMostPoint.Y, 0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles one corner pick per call. The first pick places the marker and returns OK. The
        /// second reads the marker's centre, builds the rectangle, removes the marker and, for a
        /// rack row, adds the copies. An exception is reported as Cancel, so AttachEvent ends the
        /// loop and cleans up.
        /// </summary>
        private PromptStatus startDiagonalOpposite()
        {
            try
            {
                Utils.SetFocusToDwgView();
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;
                PromptPointResult pr = ed.GetPoint(new PromptPointOptions("\nSelect Diagonal point: "));

                // Only Cancel returns before the point is used.
                if (pr.Status == PromptStatus.Cancel) return pr.Status;

                Point3d curPoint = pr.Value;
                if (m_obj1 == null)
                {
                    m_obj1 = AddHatch(curPoint.X, curPoint.Y);
                }
                else
                {
                    // The marker is read in a transaction of its own: the one that made it is over.
                    Point3d firstSavedPoint;
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        firstSavedPoint = ((Circle)AutoCADPojo.GetAutoCADEntity(m_obj1.Id, acTrans)).Center;
                    Point3d secondSavedPoint = curPoint;
                    Point3d upperleft = new Point3d(), upperright = new Point3d(), lowerleft = new Point3d(), lowerright = new Point3d();
                    computeCornerPoints(firstSavedPoint, secondSavedPoint, ref upperleft, ref lowerleft, ref upperright, ref lowerright);
                    
                    PelneRenForAutoCADComponent item = null;
                    // Cleared so a row from an earlier pick is not reused; ChoseObject sets it
                    // again when the type is RackRow.
                    LastGenerateRackRow = null;

                    Hatch returnedHat = AddHatchRectangle(lowerleft, upperleft, lowerright, upperright, out item);
                    // The marker is removed even when the rectangle was rejected, so the next pick
                    // starts a new first corner.
                    erase(m_obj1);
                    m_obj1 = null;

                    // Returns at once unless this rectangle started a rack row.
                    addDuplicateEntity(returnedHat);
                    
                }

                return pr.Status;

            }
            catch (Exception)
            {
                return PromptStatus.Cancel;
            }
        }
        
        /// <summary>
        /// Asks for a point, traces the enclosing boundary, adds the boundary entities to model
        /// space and hatches them as one component. A pick status that is not OK is returned
        /// unchanged. If no boundary is found, nothing is created and OK is returned, so the loop
        /// asks again. Exceptions come back as Error, which ends the loop without resetting the
        /// mode.
        /// </summary>
        public PromptStatus TraceBoundaryAndHatch()
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document editingCurrentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = editingCurrentDoc.Database;
                Editor editor = editingCurrentDoc.Editor;
                editor.SelectPrevious();

                PromptPointOptions ppo = new PromptPointOptions("\nSelect internal point: ");
                PromptPointResult ppr = editor.GetPoint(ppo);
                if (ppr.Status != PromptStatus.OK) return ppr.Status;

                // The false argument turns island detection off, so only the outer boundary is
                // traced. The returned objects are not in the database yet.
                DBObjectCollection objs = editor.TraceBoundary(ppr.Value, false);

                if (objs.Count > 0)
                {
                    using (editingCurrentDoc.LockDocument())
                    using (Transaction acTrans = editingCurrentDoc.TransactionManager.StartTransaction())
                    {
                        CreatePelneRenLayer(acTrans);
                        BlockTableRecord block = GetBlockTableRecord(db, acTrans);

                        ObjectIdCollection acObjIdColl = new ObjectIdCollection();
                        foreach (DBObject obj in objs)
                        {
                            Entity boundary = obj as Entity;
                            if (boundary != null)
                            {
                                boundary.Transparency = new Autodesk.AutoCAD.Colors.Transparency(60);
                                // Each boundary entity is appended to model space, and its id
                                // joins the collection that becomes the hatch's outer loop.
                                acObjIdColl.Add(block.AppendEntity(boundary));
                                acTrans.AddNewlyCreatedDBObject(boundary, true);
                            }
                        }

                        Hatch acHatch = CreateHatch(acObjIdColl, acTrans);

                        LastGenerateRackRow = null;
                        PelneRenForAutoCADComponent item = ChoseObject();

                        // Tile rows skip the height check. A rejected component aborts the
                        // boundaries and hatch, and the OK status returned keeps the loop asking
                        // for points.
                        if (!(item is PelneRenForAutoCADTileRow))
                        {
                            if (item.BoundsMax.Y - item.BoundsMin.Y <= 0)
                            {
                                MessageBox.Show("Please check height parameters");
                                PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(LastGenerateRackRow ?? item);
                                LastGenerateRackRow = null;
                                acTrans.Abort();
                                return ppr.Status;
                            }
                        }

                        CopyValueInto(acHatch.Bounds.Value.MinPoint, item.BoundsMin);
                        CopyValueInto(acHatch.Bounds.Value.MaxPoint, item.BoundsMax);
                        item.EntityID = acHatch.Id.OldId;
                        EntityManager.DumpObjectIntoEnity(acHatch, item);
                        // On this path the event comes before the flow arrow is added, whereas
                        // AddHatchRectangle adds the arrow first.
                        ObjectCreated.Invoke(item);
                        if (item is PelneRenForAutoCADRack)
                        {
                            setFlowDirectionArrow(item as PelneRenForAutoCADRack, acHatch, acTrans);
                        }
                        // For a rack row, the copies are made here, before this transaction
                        // commits; the transactions that addDuplicateEntity starts are nested
                        // inside it.
                        addDuplicateEntity(acHatch);
                        acTrans.Commit();
                        acTrans.Dispose();
                    }
                }
                return ppr.Status;
            }
            catch (Exception)
            {
                return PromptStatus.Error;
            }
        }

        /// <summary>
        /// Creates the component for ComponentCreated. Most cases leave the switch and then take
        /// the template height and are added to the document. RackRow and Room return from inside
        /// the switch. Any exception, including a null template, gives null.
        /// </summary>
        public PelneRenForAutoCADComponent ChoseObject()
        {
            try
            {
                PelneRenForAutoCADComponent pelneren;

                switch (ComponentCreated)
                {
                    case ComponentTypes.Component:
                        {
                            pelneren = new PelneRenForAutoCADComponent();
                            break;
                        }
                    case ComponentTypes.Block:
                        {
                            pelneren = new PelneRenForAutoCADRectangularBlock();
                            break;
                        }
                    case ComponentTypes.Rack:
                        {
                            // A rack made while a row is being built inherits the row's heat load
                            // and flow direction and is added with the row passed to
                            // AddtoDocument.
                            pelneren = new PelneRenForAutoCADRack();
                            if (LastGenerateRackRow != null)
                            {
                                (pelneren as PelneRenForAutoCADRack).HeatLoad = LastGenerateRackRow.HeatLoad;
                                (pelneren as PelneRenForAutoCADRack).FlowDirection = LastGenerateRackRow.FlowDirection;

                            }
                            pelneren.AddtoDocument(LastGenerateRackRow);
                            break;
                        }
                    case ComponentTypes.RackRow:
                        {
                            // A new row is built from the template, and its first rack is returned
                            // as the component to bind to the hatch, with its height taken from
                            // the template. The row itself is added to the document, and the early
                            // return skips the common steps after the switch.
                            PelneRenForAutoCADRackRow temp = DuplicateTheComponentValues as PelneRenForAutoCADRackRow;
                            LastGenerateRackRow = new PelneRenForAutoCADRackRow(temp);
                            pelneren = LastGenerateRackRow.Racks[0];
                            pelneren.BoundsMax.Y = DuplicateTheComponentValues.BoundsMax.Y;
                            
                            LastGenerateRackRow.AddtoDocument(null);

                            return pelneren;
                        }
                    case ComponentTypes.PDU:
                        {
                            pelneren = new PelneRenForAutoCADPDU();
                            // Heat load is copied only when the template is also a PDU.
                            PelneRenForAutoCADPDU temp = DuplicateTheComponentValues as PelneRenForAutoCADPDU;
                            if (temp != null)
                            {
                                (pelneren as PelneRenForAutoCADPDU).HeatLoad = temp.HeatLoad;
                            }
                            break;
                        }
                    case ComponentTypes.CRAC:
                        {
                            pelneren = new PelneRenForAutoCADCRAC();
                            // Height comes from the template whatever its type. Cooling capacity
                            // and flow are copied only from a CRAC template.
                            pelneren.BoundsMax.Y = DuplicateTheComponentValues.BoundsMax.Y;
                            PelneRenForAutoCADCRAC temp = DuplicateTheComponentValues as PelneRenForAutoCADCRAC;
                            if (temp != null)
                            {
                                (pelneren as PelneRenForAutoCADCRAC).CracCoolingCapacity = temp.CracCoolingCapacity;
                                (pelneren as PelneRenForAutoCADCRAC).CracFlow = temp.CracFlow;
                            }
                            break;
                        }
                    case ComponentTypes.TileRow:
                        {
                            pelneren = new PelneRenForAutoCADTileRow();
                            // Percent open area is copied only from a tile-row template.
                            PelneRenForAutoCADTileRow temp = DuplicateTheComponentValues as PelneRenForAutoCADTileRow;
                            if (temp != null)
                            {
                                (pelneren as PelneRenForAutoCADTileRow).PercentOpenArea = temp.PercentOpenArea;

                            }
                            break;
                        }
                    case ComponentTypes.Room:
                        {
                            // The room is a single shared object. An EntityID of "0" means it has
                            // no hatch yet; otherwise the old hatch's entity is removed so the
                            // room can be drawn again. The room takes no height from the template.
                            if (PelneRenForAutoCADRoom.Instance().EntityID.ToString() != "0")
                            {
                                EntityManager.RemoveEntity(PelneRenForAutoCADRoom.Instance().EntityID.ToString());
                            }
                            return PelneRenForAutoCADRoom.Instance();
                        }
                    default:
                        {
                            pelneren = new PelneRenForAutoCADComponent();
                            break;
                        }
                }
                // Runs for every case that breaks out of the switch, Rack included, after the rack
                // was already added with its row above.
                pelneren.BoundsMax.Y = DuplicateTheComponentValues.BoundsMax.Y; 
                pelneren.AddtoDocument(null);
                return pelneren;
            }
            catch (Exception)
            {
                return null;
            }


        }

        /// <summary>
        /// Fill colour per component type. Rack and RackRow share a colour, and any other type
        /// gives null.
        /// </summary>
        public static Color ChoseColorForTypes(ComponentTypes componentCreated)
        {
            try
            {
                switch (componentCreated)
                {
                    case ComponentTypes.Component:
                        {
                            return Color.FromRgb(255, 255, 255);
                        }
                    case ComponentTypes.Block:
                        {
                            return Color.FromRgb(0, 0, 0);
                        }
                    case ComponentTypes.RackRow:
                        {
                            return Color.FromRgb(224, 192, 1);
                        }
                    case ComponentTypes.Rack:
                        {
                            return Color.FromRgb(224, 192, 1);
                        }
                    case ComponentTypes.PDU:
                        {
                            return Color.FromRgb(255, 0, 0);
                        }
                    case ComponentTypes.CRAC:
                        {
                            return Color.FromRgb(0, 0, 255);
                        }
                    case ComponentTypes.TileRow:
                        {
                            return Color.FromRgb(255, 0, 255);
                        }
                    case ComponentTypes.Room:
                        {
                            return Color.FromRgb(82, 219, 255);
                        }
                    default:
                        {
                            return null;
                        }
                }
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        #region Object Erase
        /// <summary>
        /// CreateHatch attaches this handler to every hatch that is not a marker. It finds the
        /// component stored on the erased hatch. If the component's EntityID is not this hatch's
        /// id, that EntityID is read as the id of a polyline, which is erased as well. The
        /// component is then removed from the document. Exceptions are swallowed.
        /// </summary>
        public void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e)
        {
            try
            {
                Hatch hat = sender as Hatch;
                // An undone erase (Erased false) brings the hatch back and removes nothing.
                if (hat != null && e.Erased)
                {
                    PelneRenForAutoCADComponent pelneren = EntityManager.getDataToDump(hat);
                    if (hat.ObjectId.OldId != pelneren.EntityID)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Document editingCurrentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        Database db = editingCurrentDoc.Database;
                        ObjectId id = new ObjectId(new IntPtr(Convert.ToInt64(pelneren.EntityID)));
                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {
                            Polyline poly = AutoCADPojo.GetAutoCADEntity(id, acTrans) as Polyline;
                            poly.Erase();
                            acTrans.Commit();
                            acTrans.Dispose();
                        }
                    }
                    if (pelneren != null)
                    {
                        PelneRenForAutoCADDocument.Doucument.RemoveObjectFromDocument(pelneren);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion


        public void CreateModeCommand_AttachAllevent()
        {
            AttachEvent();
        }

        #region Hatch
        /// <summary>
        /// The layer table is upgraded for write only when the layer is missing, and the new layer
        /// gets default properties. It must run before any entity's Layer is set to sLayerName in
        /// the same transaction.
        /// </summary>
        private void CreatePelneRenLayer(Transaction tr)
        {
            LayerTable acLyrTbl = tr.GetObject(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
            if (!acLyrTbl.Has(sLayerName))
            {
                LayerTableRecord acLyrTblRec = new LayerTableRecord();
                acLyrTblRec.Name = sLayerName;
                acLyrTbl.UpgradeOpen();
                acLyrTbl.Add(acLyrTblRec);
                tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
            }
        }

        /// <summary>
        /// Creates a solid, associative, semi-transparent hatch on the PelneRen layer. It is added
        /// to the database before its loop is appended, which the associative loop needs. With
        /// emptyHatch set it has no loop. Marker hatches are red and have no erase handler.
        /// </summary>
        private Hatch CreateHatch(ObjectIdCollection acObjIdColl, Transaction acTrans , bool forRepresentingPoint = false , bool emptyHatch = false)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            BlockTableRecord block = GetBlockTableRecord(db, acTrans);
            Hatch acHatch = new Hatch();
            block.AppendEntity(acHatch);
            acTrans.AddNewlyCreatedDBObject(acHatch, true);
            acHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");

            // An alpha of 180 out of 255 leaves the fill partly see-through; traced boundaries get
            // an alpha of 60.
            acHatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency(180);
            acHatch.Associative = true;
            if (!emptyHatch)
            {
                acHatch.AppendLoop(HatchLoopTypes.Outermost, acObjIdColl);
                acHatch.EvaluateHatch(true);
            }
            acHatch.Layer = sLayerName;
            if (forRepresentingPoint)
            {
                acHatch.BackgroundColor = Color.FromRgb(255, 0, 0);
                acHatch.Color = Color.FromRgb(255, 0, 0);
            }
            else
            {
                acHatch.Color = ChoseColorForTypes(ComponentCreated);
                acHatch.Erased += ObjectErasedEventHandler;
            }

            return acHatch;
        }

        /// <summary>
        /// Opens model space for write, so every entity created here goes to model space whatever
        /// space is current.
        /// </summary>
        private BlockTableRecord GetBlockTableRecord(Database acCurDb, Transaction acTrans)
        {
            BlockTable acBlkTbl;
            acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

            BlockTableRecord acBlkTblRec;
            acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                           OpenMode.ForWrite) as BlockTableRecord;
            return acBlkTblRec;
        }
        #endregion

        #region FlowDirection
        /// <summary>
        /// Builds the arrow from the hatch's bounds and the rack's FlowDirection in the caller's
        /// transaction. The leader is linked to the hatch's id, and the rack keeps the leader's id
        /// as a string, so both must stay valid until that transaction commits.
        /// </summary>
        public void setFlowDirectionArrow(PelneRenForAutoCADRack Rack, Hatch hat, Transaction acTrans)
        {
            Autodesk.AutoCAD.ApplicationServices.Document editingCurrentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = editingCurrentDoc.Database;
            BlockTableRecord block = GetBlockTableRecord(db, acTrans);
            MLeader mLeader = SetLeaderAccordingFlow(hat, Rack.FlowDirection);
            block.AppendEntity(mLeader);
            acTrans.AddNewlyCreatedDBObject(mLeader, true);
            EntityManager.DumpObjectIntoEnity(mLeader, hat.Id.OldId.ToString());
            Rack.AttachedLeader = mLeader.Id.OldId.ToString();
        }
        #endregion

        #region RackRow
        /// <summary>
        /// Does nothing unless a rack row was started. It reads the first rack's hatch bounds,
        /// switches ComponentCreated to Rack so each copy becomes a rack in the row, adds the
        /// copies, switches back to RackRow, raises ObjectCreated and binds the row to a hatch. A
        /// negative DuplicateCopy skips everything after the switch to Rack.
        /// </summary>
        private void addDuplicateEntity(Hatch hat = null)
        {
            Extents3d bounds;
            if (LastGenerateRackRow != null)
            {
                Autodesk.AutoCAD.ApplicationServices.Document editingCurrentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database database = editingCurrentDoc.Database;

                using (Transaction acTrans = database.TransactionManager.StartTransaction())
                {
                    ObjectId id = new ObjectId(new IntPtr(Convert.ToInt64(LastGenerateRackRow.Racks[0].EntityID)));
                    // The first rack's hatch is read in a transaction that is never committed.
                    // Only its bounds are used afterwards, so they are read while it is open.
                    hat = AutoCADPojo.GetAutoCADEntity(id, acTrans) as Hatch;
                    bounds = hat.Bounds.Value;
                }
            }
            else
                return;

            ComponentCreated = ComponentTypes.Rack;
            Point3d nextLeftPoint;
            Point3d nextRightPoint;

            int duplicateCopy = DuplicateCopy;
            // A count of 0 adds no copies, as 1 does, and the row is still finished below.
            if (duplicateCopy >= 0)
            {
                FlowDirectionType flowDirection = DuplicateFlowDirection;
                Point3d upperleft = new Point3d(), upperright = new Point3d(), lowerleft = new Point3d(), lowerright = new Point3d();
                computeCornerPoints(bounds.MinPoint, bounds.MaxPoint, ref upperleft, ref lowerleft, ref upperright, ref lowerright);
               
                // Runs DuplicateCopy - 1 times, so the row ends with DuplicateCopy racks; a count
                // of 3 adds two copies.
                for (int i = 0;i< duplicateCopy - 1; i++)
                {
                    // Each case picks two opposite corners of a same-sized rectangle next to the
                    // current rack. For Positive_X with a rack of 0..10 by 0..4, lower-right
                    // (10,0) and (20,4) give 10..20 by 0..4. Negative_X places the next rack to
                    // the left, Positive_Y above and Negative_Y below.
                    switch (flowDirection)
                    {
                        case FlowDirectionType.Positive_X:
                            {
                                nextRightPoint = lowerright;
                                nextLeftPoint = new Point3d(upperright.X + (upperright.X - upperleft.X), upperright.Y, upperright.Z);
                                break;
                            }
                        case FlowDirectionType.Negative_X:
                            {
                                nextLeftPoint = upperleft;
                                nextRightPoint = new Point3d(upperleft.X - (upperright.X - upperleft.X), lowerleft.Y, lowerleft.Z);
                                break;
                            }
                        case FlowDirectionType.Positive_Y:
                            {
                                nextRightPoint = upperleft;
                                nextLeftPoint = new Point3d(upperright.X, upperright.Y + (upperright.Y - lowerright.Y), lowerright.Z);
                                break;
                            }
                        case FlowDirectionType.Negative_Y:
                            {
                                nextRightPoint = lowerright;
                                nextLeftPoint = new Point3d(lowerleft.X, lowerleft.Y - (upperright.Y - lowerleft.Y), lowerright.Z);
                                break;
                            }
                        default:
                            {
                                nextLeftPoint = new Point3d();
                                nextRightPoint = new Point3d();
                                break;
                            }
                    }
                    PelneRenForAutoCADComponent item;
                    // The corners may come in either order because computeCornerPoints sorts them.
                    // The ref corners are updated to the new rack, so each pass steps on from the
                    // latest copy.
                    createNextComponent(nextRightPoint, nextLeftPoint, ref upperleft, ref lowerleft, ref upperright, ref lowerright, out item);
                    LastGenerateRackRow.Racks.Add(item as PelneRenForAutoCADRack);
                }
                // Restored so the next pick starts a new row.
                ComponentCreated = ComponentTypes.RackRow;
                ObjectCreated.Invoke(LastGenerateRackRow);

                if(LastGenerateRackRow != null)
                {
                    using (Transaction acTrans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        ObjectIdCollection acObjIdColl = new ObjectIdCollection();
                        // The row gets an empty, loopless hatch only to carry its data. It is
                        // created while ComponentCreated is RackRow, so it gets the rack-row
                        // colour and the erase handler. A redefined row keeps the hatch it has.
                        Hatch acHatch;
                        if (LastGenerateRackRow.EntityID != 0)
                            acHatch = AutoCADPojo.GetAutoCADEntity(new ObjectId(new IntPtr(LastGenerateRackRow.EntityID)), acTrans) as Hatch;
                        else
                            acHatch = CreateHatch(acObjIdColl, acTrans , false , true);
                        EntityManager.DumpObjectIntoEnity(acHatch, LastGenerateRackRow);
                        acTrans.Commit();
                        acTrans.Dispose();
                    } 
                }
            }
        }

        /// <summary>
        /// Takes every rack except the first out of the document and the drawing.
        /// LastGenerateRackRow must not be null; reDefinedPreviousRackrow checks this before
        /// calling.
        /// </summary>
        private void removelastEntitys()
        {
            if (LastGenerateRackRow.Racks.Count == 1) return;

            while(LastGenerateRackRow.Racks.Count != 1)
            {
                int index = 1; 
                // Always index 1. The loop ends only when the calls in it shrink Racks to a single
                // entry. The rack is read once: erasing its hatch may already take it out of the row.
                PelneRenForAutoCADComponent rack = LastGenerateRackRow.Racks[index];
                PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(rack);
                EntityManager.RemoveEntity(rack.EntityID.ToString());
                PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(rack);
            }
            // Drops any entries still left after the first, so only the first rack remains.
            for (int i = LastGenerateRackRow.Racks.Count - 1; i > 0; i--)
                LastGenerateRackRow.Racks.RemoveAt(i);
           
        }
        
        /// <summary>
        /// Sorts the two points into the ref corners and draws a rack there. It returns the hatch
        /// and gives the component through createdComponent.
        /// </summary>
        private Hatch createNextComponent(Point3d nextLeftPoint,Point3d nextRightPoint, ref Point3d upperleft, ref Point3d lowerleft, ref Point3d upperright, ref Point3d lowerright, out PelneRenForAutoCADComponent createdComponent)
        {
            computeCornerPoints(nextLeftPoint, nextRightPoint, ref upperleft, ref lowerleft, ref upperright, ref lowerright);
            return AddHatchRectangle(lowerleft, upperleft, lowerright, upperright, out createdComponent);
        }
        
        /// <summary>
        /// Rebuilds the current row after DuplicateCopy or DuplicateFlowDirection changes. The
        /// first rack is kept, the rest are removed and redrawn with the current values, and the
        /// row keeps its existing hatch. It does nothing when no row is being built.
        /// </summary>
        public void reDefinedPreviousRackrow()
        {
            if (LastGenerateRackRow == null) return;
            removelastEntitys();
            addDuplicateEntity();
            ObjectCreated.Invoke(LastGenerateRackRow);
        }
        #endregion

        /// <summary>
        /// Windows Forms message filter: an Escape key-down removes the pending corner marker and
        /// is swallowed, and every other message passes through.
        /// </summary>
        internal class MyMessageFilter : System.Windows.Forms.IMessageFilter
        {
            public const int WM_KEYDOWN = 0x0100;
            CreateModeCommand createModeCommand;
            public bool bCanceled = false;
            public MyMessageFilter(CreateModeCommand createModeCommand)
            {
                this.createModeCommand = createModeCommand;
            }
            public bool PreFilterMessage(ref System.Windows.Forms.Message m)
            {
                try
                {                    
                    if (m.Msg == WM_KEYDOWN)
                    {
                        // WParam carries the virtual-key code; masking with Keys.KeyCode drops any
                        // modifier bits before the comparison.
                        Keys keyCode = (Keys)(int)m.WParam & Keys.KeyCode;
                        if (m.Msg == WM_KEYDOWN && keyCode == Keys.Escape)
                        {
                            createModeCommand.RemoveEvent();

                            // Returning true stops the Escape key message from being dispatched
                            // any further.
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }

            }

        }
    }
}
