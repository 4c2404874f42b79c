/*
 * Shows, hides or reports the visibility of entities on the layer named by
 * CreateModeCommand.layerName. An entity is picked either unconditionally or by the colour that
 * CreateModeCommand.ChoseColorForTypes gives for a component type. Each public method maps
 * ComponentTypes.Component to "no colour", which means every entity, and maps any other type to
 * its colour. It then calls a private worker that gathers ids with GetEntitiesOnLayer, locks the
 * active document, opens each entity in a single transaction, reads or sets Visible, flushes
 * graphics and commits. Polylines and multileaders are matched through the hatch that
 * EntityManager finds attached to them, so the hatch's colour stands for theirs. Every method
 * catches all exceptions and returns false, null or nothing.
 */
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;

namespace AutoCADPelneren.Model
{
    internal class HideComponent
    {

        /// <summary>
        /// Check if particular component conponent visible
        /// </summary>
        /// <param name="type">type of compopnent</param>
        public static bool ComponetVisible(ComponentTypes type)
        {
            try
            {
                if (type != ComponentTypes.Component)
                {
                    Color color = CreateModeCommand.ChoseColorForTypes(type);

                    return visible(color);
                }
                else
                {
                    return visible();
                }
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// The answer comes from the first entity whose colour matches (with no colour, the first
        /// entity), and later entities are never checked. If none matches, the result is false.
        /// </summary>
        private static bool visible(Color color = null)
        {
            try
            {
                // If this returns null, the foreach below throws and the catch turns that into
                // false.
                ObjectIdCollection allEntity = GetEntitiesOnLayer(CreateModeCommand.layerName);

                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                // The document lock is taken first and released last, because the using blocks
                // nest around the transaction.
                using (doc.LockDocument())
                using (Transaction objTransaction = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in allEntity)
                    {
                        Entity ent = AutoCADPojo.GetAutoCADEntity(id, objTransaction);
                        
                        if (color != null)
                        {
                            // A polyline or multileader counts through its attached hatch. It is
                            // skipped unless that hatch exists and carries the colour, and then the
                            // hatch's visibility is returned.
                            if (ent is Polyline || ent is MLeader)
                            {
                                Entity hatch = EntityManager.getHatchAttachedWith(ent, objTransaction);
                                // A null or non-hatch result fails this test, so that polyline or
                                // multileader is skipped and the loop moves on.
                                if (hatch is Hatch)
                                {
                                    if (hatch.Color == color)
                                    {
                                        if (hatch.Visible)
                                            return true;
                                        else
                                            return false;
                                    }
                                }
                            }
                            else if(ent.Color == color)
                            {                              
                                if (ent.Visible)
                                    return true;
                                else
                                    return false;
                            }
                        }
                        else
                        {
                            // With no colour, the loop never gets past the first entity, so only
                            // that one entity is consulted.
                            return ent.Visible;
                        }  
                    }
                    // This is reached only when no entity matched or the layer was empty. The
                    // commit then has nothing to save.
                    db.TransactionManager.QueueForGraphicsFlush();
                    Utils.FlushGraphics();
                    objTransaction.Commit();
                }
                // False covers several cases alike: a hidden match, no match, an empty layer, and
                // an error.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same mapping as ComponetVisible: Component hides everything on the layer, and
        /// any other type hides only entities with that type's colour. Failures are swallowed
        /// without any report.
        /// </summary>
        public static void HideComponentOfType(ComponentTypes type)
        {
            try
            {
                if (type != ComponentTypes.Component)
                {
                    Color color = CreateModeCommand.ChoseColorForTypes(type);
                    hide(color);
                }
                else
                {
                    hide();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Sets Visible to false on the matching entities inside a single transaction. An exception
        /// before the commit leaves the transaction uncommitted, so none of the changes from that
        /// call are kept.
        /// </summary>
        private static void hide(Color color = null)
        {
            try
            {
                ObjectIdCollection allEntity = GetEntitiesOnLayer(CreateModeCommand.layerName);

                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                using (doc.LockDocument())
                using (Transaction objTransaction = db.TransactionManager.StartTransaction())
                {

                    foreach (ObjectId id in allEntity)
                    {
                        Entity ent = AutoCADPojo.GetAutoCADEntity(id, objTransaction);

                        if (color != null)
                        {
                            if (ent is Polyline || ent is MLeader)
                            {

                                Entity hatch = EntityManager.getHatchAttachedWith(ent, objTransaction);
                                EntityManager.hideAttachedArrow(hatch, objTransaction);
                                if (hatch is Hatch)
                                {
                                    if (hatch.Color == color)
                                    {
                                        
                                        // The hatch and the polyline or multileader it is attached
                                        // to are hidden as a pair. show makes them visible again
                                        // as a pair.
                                        hatch.Visible = false;
                                        ent.Visible = false;
                                    }
                                }

                            }
                            else
                            {                              
                                // Any other entity is matched by its own colour. A matching hatch
                                // also has its attached arrow passed to
                                // EntityManager.hideAttachedArrow.
                                if (ent.Color == color)
                                {
                                    ent.Visible = false;
                                    if (ent is Hatch)
                                    {
                                        EntityManager.hideAttachedArrow(ent, objTransaction);
                                    }
                                }
                                    
                            }
                        }
                        else
                        {                            
                            // With no colour, every entity on the layer is hidden directly,
                            // hatches included, and no arrow handling is done.
                            ent.Visible = false;                                        
                        }


                    }




                    // The graphics flush is queued before the commit so the display shows the
                    // changed visibility.
                    db.TransactionManager.QueueForGraphicsFlush();
                    Utils.FlushGraphics();
                    objTransaction.Commit();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Searches the whole drawing with Editor.SelectAll and a filter on layer name. Any prompt
        /// status other than OK gives an empty collection, and an exception gives null, so callers
        /// can get either value.
        /// </summary>
        public static ObjectIdCollection GetEntitiesOnLayer(string layerName)
        {
            try
            {


                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                // Create the filter
                TypedValue[] filterlist = new TypedValue[1] { new TypedValue((int)DxfCode.LayerName, layerName) };
                SelectionFilter filter = new SelectionFilter(filterlist);

                // Get all objects that satisfy the filter
                PromptSelectionResult res = ed.SelectAll(filter);

                if (res.Status == PromptStatus.OK)
                    return new ObjectIdCollection(res.Value.GetObjectIds());
                return new ObjectIdCollection();

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets every entity on the layer visible in one transaction. Unlike show, it queues no
        /// graphics flush before committing.
        /// </summary>
        private static void ShowEntity()
        {
            try
            {
                string layerName = CreateModeCommand.layerName;

                ObjectIdCollection allEntity = GetEntitiesOnLayer(layerName);

                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                var db = doc.Database;

                using (doc.LockDocument())
                using (Transaction objTransaction = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in allEntity)
                    {
                        var ent = AutoCADPojo.GetAutoCADEntity(id, objTransaction);


                        ent.Visible = true;
                    }
                    objTransaction.Commit();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same type-to-colour mapping as HideComponentOfType. Component reveals
        /// everything on the layer, and errors are swallowed.
        /// </summary>
        public static void ShowComponentOfType(ComponentTypes type)
        {
            try
            {
                if (type != ComponentTypes.Component)
                {
                    Color color = CreateModeCommand.ChoseColorForTypes(type);
                    show(color);
                }
                else
                {
                    show();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Mirrors hide and applies the same matching rules, but sets Visible to true.
        /// </summary>
        private static void show(Color color = null)
        {
            try
            {
                ObjectIdCollection allEntity = GetEntitiesOnLayer(CreateModeCommand.layerName);

                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                using (doc.LockDocument())
                using (Transaction objTransaction = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in allEntity)
                    {
                        Entity ent = AutoCADPojo.GetAutoCADEntity(id, objTransaction);
                        if (color != null)
                        {
                            if (ent is Polyline || ent is MLeader)
                            {
                                // As in hide, a polyline or multileader is matched only through an
                                // attached hatch that carries the colour.
                                Entity hatch = EntityManager.getHatchAttachedWith(ent, objTransaction);
                                if (hatch is Hatch)
                                {
                                    if (hatch.Color == color)
                                    {
                                        // Both objects of the pair are made visible together,
                                        // which undoes what hide did to them.
                                        hatch.Visible = true;
                                        ent.Visible = true;                                        
                                    }
                                }

                            }
                            else if(ent.Color == color)
                            {
                                ent.Visible = true;                                
                            }
                        }
                        else
                        {
                            // With no colour, every entity on the layer is made visible.
                            ent.Visible = true;
                        } 
                    }
                    db.TransactionManager.QueueForGraphicsFlush();
                    Utils.FlushGraphics();
                    objTransaction.Commit();
                }

            }
            catch (Exception)
            {
            }
        }
    }
}
