/*
 * Test helpers that put components into a drawing as the plug-in stores them and read the
 * plug-in's layer back. Layer opens the ids EntityManager finds on that layer inside the caller's
 * transaction. Outline builds a closed four-corner polyline in model space; its
 * two-argument-transaction overload commits on its own. Add draws an outline on the plug-in layer,
 * hatches it, writes the component into the hatch, and writes the hatch's id into the outline.
 */
using System.Linq;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// Lays a component on the drawing as the plug-in keeps it: an outline and a hatch on the
    /// layer, the component's data in the hatch through EntityManager.DumpObjectIntoEnity.
    /// </summary>
    static class Drawing
    {
        /// <summary>
        /// The entities on the plug-in's layer, as EntityManager finds them.
        /// </summary>
        public static Entity[] Layer(Transaction tr)
        {
            // The entities are opened in the caller's transaction, so use them only while it is
            // open.
            return EntityManager.GetEntitiesOnLayer(CreateModeCommand.layerName).Select(id => id.GetAutoCADEntity(tr)).ToArray();
        }

        /// <summary>
        /// A closed rectangle in model space, on the layer given (the user's own outline is on "0").
        /// </summary>
        public static Polyline Outline(Transaction tr, Document doc, double x1, double y1, double x2, double y2, string layer = "0")
        {
            var blocks = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
            var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            // Corners go (x1,y1), (x1,y2), (x2,y2), (x2,y1): 0,0,100,80 gives 0,0 / 0,80 / 100,80
            // / 100,0.
            var outline = new Polyline(4) { Layer = layer, Closed = true };
            outline.AddVertexAt(0, new Point2d(x1, y1), 0, 0, 0);
            outline.AddVertexAt(1, new Point2d(x1, y2), 0, 0, 0);
            outline.AddVertexAt(2, new Point2d(x2, y2), 0, 0, 0);
            outline.AddVertexAt(3, new Point2d(x2, y1), 0, 0, 0);
            model.AppendEntity(outline);
            tr.AddNewlyCreatedDBObject(outline, true);
            return outline;
        }

        /// <summary>
        /// Uses layer "0", so the rectangle stands for the user's own geometry and is not on the
        /// plug-in's layer.
        /// </summary>
        public static Polyline Outline(Document doc, double x1, double y1, double x2, double y2)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Polyline outline = Outline(tr, doc, x1, y1, x2, y2);
                tr.Commit();
                return outline;
            }
        }

        public static Hatch Add(Document doc, PelneRenForAutoCADComponent comp, double x1, double y1, double x2, double y2)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                Polyline outline = Outline(tr, doc, x1, y1, x2, y2, CreateModeCommand.layerName);
                var hatch = new Hatch { Layer = CreateModeCommand.layerName, Color = CreateModeCommand.ChoseColorForTypes(ComponentTypes.Component) };
                model.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);
                // The hatch is in the database before its loop is set from the outline's id.
                hatch.AppendLoop(HatchLoopTypes.Outermost, new ObjectIdCollection(new[] { outline.ObjectId }));
                // Drawing X maps to the component's X and drawing Y to its Z; BoundsMax.Y (height)
                // is left as the caller set it.
                comp.BoundsMin.X = x1;
                comp.BoundsMin.Z = y1;
                comp.BoundsMax.X = x2;
                comp.BoundsMax.Z = y2;
                hatch.DumpObjectIntoEnity(comp);
                // The outline holds its hatch's id as text, which links the two.
                outline.DumpObjectIntoEnity(hatch.ObjectId.OldId.ToString());
                tr.Commit();
                return hatch;
            }
        }
    }
}
