/*
 * Toggles the visibility of every entity on the layer "PelneRenForAutoCAD" in the active drawing,
 * through one shared instance. Run reads a flag holding the state it last set, then calls
 * HideEntity or ShowEntity. Both of these collect the layer's entity ids with GetEntitiesOnLayer.
 * Under a document lock and one transaction, they set each entity's Visible property and then
 * commit.
 */
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
namespace AutoCADPelneren
{
    internal class ActivateModeCommand
    {
        #region Fields

        private static ActivateModeCommand m_Insatance;
        /// <summary>
        /// Starts false, so the first Run shows the layer's entities; it records only what Run last
        /// did, not what the drawing currently holds.
        /// </summary>
        private bool m_boolViSible = false;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Creates the instance on the first call and returns that same one afterwards, so the
        /// visibility flag persists between runs.
        /// </summary>
        public static ActivateModeCommand Instance()
        {
            if (m_Insatance == null)
                m_Insatance = new ActivateModeCommand();
            return m_Insatance;
        }
        public void Run()
        {
            try
            {
                if (m_boolViSible)
                {
                    HideEntity("PelneRenForAutoCAD");
                    m_boolViSible = false;
                }
                else
                {
                    ShowEntity("PelneRenForAutoCAD");
                    m_boolViSible = true;
                }
            }
            catch (Exception)
            {

            }
        }

        private void HideEntity(string layerName)
        {
            try
            {
                ObjectIdCollection ids = GetEntitiesOnLayer(layerName);
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                // The document is locked before the transaction starts, because changing entities
                // from outside a command context needs a lock; it is released with it.
                using (doc.LockDocument())
                using (Autodesk.AutoCAD.DatabaseServices.Transaction lTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in ids)
                    {
                       Autodesk.AutoCAD.DatabaseServices.Entity       ent = AutoCADPojo.GetAutoCADEntity(id, lTrans);
                        ent.Visible = false;
                    }
                    // The graphics are queued and flushed before the commit so the view is redrawn
                    // without the hidden entities.
                    db.TransactionManager.QueueForGraphicsFlush();
                    Autodesk.AutoCAD.Internal.Utils.FlushGraphics();
                    // Without the commit, disposing the transaction would abort it and the Visible
                    // changes would be lost.
                    lTrans.Commit();
                }
            }
            catch (Exception)
            {

            }
        }

        private static ObjectIdCollection GetEntitiesOnLayer(string layerName)
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                // Matching on DxfCode.LayerName limits SelectAll to entities on the given layer.
                TypedValue[] filter = { new TypedValue((int)DxfCode.LayerName, layerName) };
                SelectionFilter selectionFilter = new SelectionFilter(filter);
                PromptSelectionResult promptSelectionResult = ed.SelectAll(selectionFilter);
                // Any status other than OK, such as when the layer holds no entities, gives an
                // empty collection, so the callers' loops change nothing.
                if (promptSelectionResult.Status == PromptStatus.OK)
                    return new ObjectIdCollection(promptSelectionResult.Value.GetObjectIds());
                else
                    return new ObjectIdCollection();
            }
            catch (Exception)
            {
                // An exception yields null rather than an empty collection.
                return null;
            }
        }

        private void ShowEntity(string layerName)
        {
            try
            {
                ObjectIdCollection ids = GetEntitiesOnLayer(layerName);
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                using (doc.LockDocument())
                using (Autodesk.AutoCAD.DatabaseServices.Transaction lTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in ids)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Entity ent = AutoCADPojo.GetAutoCADEntity(id, lTrans);
                        ent.Visible = true;
                    }
                    // Unlike HideEntity, no graphics flush is queued before this commit.
                    lTrans.Commit();
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion Methods
    }
}
