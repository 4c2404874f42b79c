/*
 * Highlights the entities behind a list of id strings by recolouring each one, or the hatch
 * attached to it, to RGB 255, 255, 153. It keeps the previous colours in static fields so that the
 * next SelectObject or RemoveAllSelection can put them back. Both methods restore inside a single
 * transaction on the active document, clear the stored state, flush graphics and commit.
 * SelectObject also applies the new highlight before it commits.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices.Core;
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;

namespace AutoCADPelneren.Model
{
    public class SelectionModel
    {
        // data
        private static List<Entity> m_lastSelectedEntiyies = new List<Entity>();
        /// <summary>
        /// The colour each remembered entity had before it was highlighted, put back on restore.
        /// </summary>
        private static Dictionary<Entity, Color> m_lastSelectedColor = new Dictionary<Entity, Color>();

        /// <summary>
        /// Undoes the previous highlight first and then highlights the new ids. Both steps are
        /// committed together in a single transaction.
        /// </summary>
        public static void SelectObject(List<string> Ids)
        {
            try
            {                
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                using (doc.LockDocument())
                using (Transaction objTransaction = db.TransactionManager.StartTransaction())
                {
                    if (m_lastSelectedEntiyies != null)
                    {
                        foreach ( var en in m_lastSelectedEntiyies)
                        {
                            // Erased entities are skipped, and their saved colours are thrown away
                            // by the Clear below.
                            if (!en.IsErased)
                            {
                                var ent = AutoCADPojo.GetAutoCADEntity(en.Id, objTransaction);
                                Entity changableEnt = ent;
                                
                                // Objects stored by the loop below are already hatches, so they
                                // are recoloured directly. The attached-hatch lookup handles any
                                // object that is not a hatch.
                                if (!(ent is Hatch))
                                {
                                    changableEnt = EntityManager.getHatchAttachedWith(changableEnt, objTransaction);
                                }
                                // The lookup key is the remembered object en, not the reopened
                                // ent, which matches how the colour was stored at entry time.
                                changableEnt.Color = m_lastSelectedColor[en];
                            }                                                   
                            
                        }
                        // The state is reset right after the restore, so a later call cannot
                        // restore the same colours a second time.
                        m_lastSelectedEntiyies = new List<Entity>();
                        m_lastSelectedColor.Clear();
                    }
                    foreach (string Id in Ids)
                    {

                        var ent = AutoCADPojo.GetAutoCADEntity(Id, objTransaction);
                        // For a non-hatch entity, its attached hatch is recoloured and remembered
                        // in its place.
                        if (!(ent is Hatch))
                        {
                            ent = EntityManager.getHatchAttachedWith(ent, objTransaction);
                        }
                        // An id that finds no entity is passed over, so the restore above is still
                        // committed.
                        if (ent == null)
                            continue;
                        // The original colour is saved before the overwrite so a restore can
                        // return to it.
                        m_lastSelectedColor[ent] = ent.Color;
                        ent.Color = Color.FromRgb(255, 255, 153);
                        m_lastSelectedEntiyies.Add(ent);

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

        /// <summary>
        /// Performs only the restore half of SelectObject. Afterwards the stored state is empty, so
        /// calling it again changes no colours.
        /// </summary>
        public static void RemoveAllSelection()
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                using (doc.LockDocument())
                using (Transaction objTransaction = db.TransactionManager.StartTransaction())
                {
                    if (m_lastSelectedEntiyies != null)
                    {
                        foreach (var en in m_lastSelectedEntiyies)
                        {
                            if (!en.IsErased)
                            {
                                var ent = AutoCADPojo.GetAutoCADEntity(en.Id, objTransaction);
                                Entity changableEnt = ent;
                                if (!(ent is Hatch))
                                {
                                    changableEnt = EntityManager.getHatchAttachedWith(changableEnt, objTransaction);
                                }
                                // The key is the remembered object, as in SelectObject.
                                changableEnt.Color = m_lastSelectedColor[en];
                            }
                        }
                        m_lastSelectedEntiyies = new List<Entity>();
                        m_lastSelectedColor.Clear();
                    }
                    // Flushes graphics before the commit so the restored colours are displayed.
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
