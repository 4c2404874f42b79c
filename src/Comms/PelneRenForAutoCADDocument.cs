/*
 * Keeps the in-memory model of the open drawing in one shared instance: a list per component kind,
 * the drawing name, and a room obtained from PelneRenForAutoCADRoom. Components arrive through
 * PelneRenForAutoCADComponent.AddtoDocument and are removed here. Removal can also erase entities
 * on the PelneRenForAutoCAD layer whose XData holds the component's EntityID. When a drawing
 * opens, Intialized rebuilds the lists from data on that layer's hatches, remaps stored IDs to
 * current object IDs and rewrites the links held by other entities and inside rack rows.
 */
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AutoCADPelneren.Comms
{
   /// <summary>
   /// Singleton
   /// </summary>
   public class PelneRenForAutoCADDocument
   {

      /// <summary>
      /// The single instance: null until Doucument or Intialized creates it, and null again after
      /// SetDocumentNull.
      /// </summary>
      private static PelneRenForAutoCADDocument m_PelneRenForAutoCADDocument = null;
      /// <summary>
      /// Name of the drawing the model was built for; Intialized compares it with an opening
      /// drawing's name to decide whether to skip reloading.
      /// </summary>
      public string ProjectName { get; set; }


      /// <summary>
      /// Private, so instances come only from Doucument and Intialized; every list starts empty.
      /// </summary>
      private PelneRenForAutoCADDocument()
      {
         RackRowContainer = new List<PelneRenForAutoCADComponent>();
         CracContainer = new List<PelneRenForAutoCADComponent>();
         TileRowContainer = new List<PelneRenForAutoCADComponent>();
         PDUContainer = new List<PelneRenForAutoCADComponent>();
         RectangularBlockContainer = new List<PelneRenForAutoCADComponent>();
         BaffleContainer = new List<PelneRenForAutoCADComponent>();
      }

      public static PelneRenForAutoCADDocument Doucument
      {
         get
         {
            // Creates the instance on first use. With no active drawing it discards the new
            // instance and returns null, so callers get null and the next read tries again.
            if (m_PelneRenForAutoCADDocument == null)
            {
               m_PelneRenForAutoCADDocument = new PelneRenForAutoCADDocument();
               Document acDoc = Application.DocumentManager.MdiActiveDocument;
               if (acDoc != null)
               {
                  m_PelneRenForAutoCADDocument.ProjectName = acDoc.Name;
               }
               else
               {
                  m_PelneRenForAutoCADDocument = null;
               }
            }
            return m_PelneRenForAutoCADDocument;
         }
      }

      private List<PelneRenForAutoCADComponent> rackRowContainer = null;

      private List<PelneRenForAutoCADComponent> cracContainer = null;
      private List<PelneRenForAutoCADComponent> tileRowContainer = null;
      private List<PelneRenForAutoCADComponent> pduContainer = null;
      private List<PelneRenForAutoCADComponent> rectangularBlockContainer = null;
      private List<PelneRenForAutoCADComponent> baffleContainer = null;

      public List<PelneRenForAutoCADComponent> RackRowContainer
      {
         get
         {
            return rackRowContainer;
         }
         set
         {
            rackRowContainer = value;
         }
      }

      public List<PelneRenForAutoCADComponent> CracContainer
      {
         get
         {
            return cracContainer;
         }
         set
         {
            cracContainer = value;
         }
      }

      public List<PelneRenForAutoCADComponent> TileRowContainer
      {
         get
         {
            return tileRowContainer;
         }
         set
         {
            tileRowContainer = value;
         }
      }

      public List<PelneRenForAutoCADComponent> PDUContainer
      {
         get
         {
            return pduContainer;
         }
         set
         {
            pduContainer = value;
         }
      }

      public List<PelneRenForAutoCADComponent> RectangularBlockContainer
      {
         get
         {
            return rectangularBlockContainer;
         }
         set
         {
            rectangularBlockContainer = value;
         }
      }

      public List<PelneRenForAutoCADComponent> BaffleContainer
      {
         get
         {
            return baffleContainer;
         }
         set
         {
            baffleContainer = value;
         }
      }

      /// <summary>
      /// The room is not stored here; each read returns PelneRenForAutoCADRoom.Instance().
      /// </summary>
      public PelneRenForAutoCADComponent Room
      {
         get
         {
            return PelneRenForAutoCADRoom.Instance();
         }
      }

      /// <summary>
      /// Racks are kept inside their rack rows, not in a list of their own. Removing a rack
      /// rewrites its row's data hatch; removing the last rack also removes the row and erases
      /// that hatch. The rack branch is the only one that erases the rack's drawn entities.
      /// </summary>
      public bool RemoveFromDocument(PelneRenForAutoCADComponent component)
      {
         try
         {
            if (component is PelneRenForAutoCADRack || component is PelneRenForAutoCADRackRow)
            {
               // A rack row is removed by EntityID, because List.Remove uses the component's
               // Equals. Its racks and drawn entities are left alone here.
               if (component is PelneRenForAutoCADRackRow)
                  return RackRowContainer.Remove(component);

               // Rows are tried in turn, and the rack's entities are erased on each pass before
               // the rack is looked for in that row.
               foreach (PelneRenForAutoCADRackRow RackRow in RackRowContainer)
               {
                  PelneRenForAutoCADRack rack = (PelneRenForAutoCADRack)component;
                  Doucument.RemovedAttachedComponentWith(rack);
                  // List.Remove matches by EntityID, so the instance passed in need not be the one
                  // stored in the row.
                  if (RackRow.Racks.Remove(rack))
                  {
                     // The method returns straight after changing RackRowContainer, so the foreach
                     // never advances over the changed list, which would throw.
                     if (RackRow.RackCount == 0)
                     {
                        RackRowContainer.Remove(RackRow);
                        EntityManager.RemoveEntity(RackRow.EntityID.ToString());
                     }
                     else
                     {
                        // The row keeps its other racks, so the row's hatch, found by the row's
                        // EntityID, is rewritten without the removed rack.
                        using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                        {
                           EntityManager.DumpObjectIntoEnity(AutoCADPojo.GetAutoCADEntity(RackRow.EntityID.ToString(), tr), RackRow);
                           tr.Commit();
                        }
                     }
                     return true;
                  }
               }
            }
            else if (component is PelneRenForAutoCADCRAC)
            {
               return CracContainer.Remove(component);
            }
            else if (component is PelneRenForAutoCADPDU)
            {
               return PDUContainer.Remove(component);
            }
            else if (component is PelneRenForAutoCADRectangularBlock)
            {
               return RectangularBlockContainer.Remove(component);
            }
            else if (component is PelneRenForAutoCADTileRow)
            {
               return TileRowContainer.Remove(component);
            }
            else if (component is PelneRenForAutoCADBaffle)
            {
               return BaffleContainer.Remove(component);
            }

            // Reached for a rack found in no row and for kinds without a list here, such as a
            // room: their entities are erased and false is returned.
            Doucument.RemovedAttachedComponentWith(component);

            return false;
         }
         catch (System.Exception)
         {
            return false;
         }
      }

      /// <summary>
      /// Removes the component from every list without checking its type (a rack from its row),
      /// erases its entities and then refreshes the wizard stage.
      /// </summary>
      public void RemoveObjectFromDocument(PelneRenForAutoCADComponent component)
      {
         RackRowContainer.Remove(component);

         // A rack sits inside a row, so the list removals around this call never find it.
         // RemoveFromDocument takes it out of its row and updates or removes the row.
         if (component is PelneRenForAutoCADRack) RemoveFromDocument(component);

         // Remove does nothing on a list that does not hold the component, so trying every list is
         // harmless.
         CracContainer.Remove(component);

         PDUContainer.Remove(component);

         RectangularBlockContainer.Remove(component);

         TileRowContainer.Remove(component);

         BaffleContainer.Remove(component);

         RemovedAttachedComponentWith(component);

         // The refresh runs last so the wizard stage sees the lists and drawing after the removal.
         Wizard.GoToCurrentStage();
      }

      /// <summary>
      /// It stores everything as XData
      /// We can linke entities with data with the help of unique id
      /// When deleting an entity from cad document we can also delete the component from document
      /// </summary>
      public void RemovedAttachedComponentWith(PelneRenForAutoCADComponent component)
      {
         // Only entities on the PelneRenForAutoCAD layer are checked, and the owning ID is read
         // from each entity's XData as text.
         ObjectIdCollection layerObjID = AutoCADPelneren.Model.HideComponent.GetEntitiesOnLayer("PelneRenForAutoCAD");
         Document acDoc = Application.DocumentManager.MdiActiveDocument;
         Database acDb = acDoc.Database;
         // The drawing has to be locked before changing entities from a modeless UI; the lock is
         // released with the transaction.
         using (acDoc.LockDocument())
         using (Transaction tr = acDb.TransactionManager.StartTransaction())
         {
            foreach (ObjectId entityID in layerObjID)
            {
               Entity entity = entityID.GetAutoCADEntity(tr);
               long entityId = 0;
               // A value that does not parse leaves entityId at 0, so such entities match only a
               // component whose EntityID is 0.
               long.TryParse(entity.XData.getData(), out entityId);
               if (entityId == component.EntityID)
               {
                  entity.Erase();
               }
            }
            // The graphics flush is queued and run before the commit so the view redraws without
            // the erased entities.
            acDb.TransactionManager.QueueForGraphicsFlush();
            Utils.FlushGraphics();
            tr.Commit();
         }
      }

      /// <summary>
      /// Function uesd to get rowRow details for the components
      /// </summary>
      /// <param name="rack"></param>
      /// <returns></returns>
      public PelneRenForAutoCADRackRow FindRackRowParent(PelneRenForAutoCADRack rack)
      {
         // Linear search over every rack of every row by EntityID, returning the first row that
         // holds a match, or null. Intialized calls it after remapping, so it matches current
         // object IDs.
         foreach (PelneRenForAutoCADRackRow rackRow in this.RackRowContainer)
         {
            foreach (PelneRenForAutoCADRack rowRack in rackRow.Racks)
            {
               if (rowRack.EntityID == rack.EntityID)
               {
                  return rackRow;
               }
            }
         }

         return null;
      }

      /// <summary>
      /// Rewrites the EntityID of every rack inside a row through the old-to-new map, leaving IDs
      /// that are not in the map alone. Example: with {100: 205}, a rack stored with 100 becomes
      /// 205 and one with 300 is unchanged.
      /// </summary>
      public void UpdatingRackRowRackWithNewID(System.Collections.Generic.Dictionary<long, long> m_OtherEntityNewIDLinks)
      {
         foreach (PelneRenForAutoCADRackRow rackRow in this.RackRowContainer)
         {
            foreach (PelneRenForAutoCADRack rack in rackRow.Racks)
            {
               if (m_OtherEntityNewIDLinks.ContainsKey(rack.EntityID))
               {
                  rack.EntityID = m_OtherEntityNewIDLinks[rack.EntityID];
               }

            }
         }
      }

      #region Load Command
      /// <summary>
      /// Rebuilds the lists from entities on the PelneRenForAutoCAD layer when a drawing opens. It
      /// does nothing if the same drawing name is already loaded.
      /// </summary>
      public static void Intialized(Autodesk.AutoCAD.ApplicationServices.Document acDoc2)
      {
         try
         {
            // A different drawing gets a fresh instance, and the room is read once right after,
            // which calls PelneRenForAutoCADRoom.Instance().
            if (m_PelneRenForAutoCADDocument != null)
            {
               if (acDoc2.Name == m_PelneRenForAutoCADDocument.ProjectName)
               {
                  return;
               }
               else
               {
                  m_PelneRenForAutoCADDocument = new PelneRenForAutoCADDocument();
                  PelneRenForAutoCADComponent rm = m_PelneRenForAutoCADDocument.Room;
               }
            }
            else
            {
               m_PelneRenForAutoCADDocument = new PelneRenForAutoCADDocument();
            }

            ObjectIdCollection layerObjID = EntityManager.GetEntitiesOnLayer("PelneRenForAutoCAD");
            ExportCollection exportCollection = new ExportCollection();
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acDb = acDoc.Database;

            // Maps the ID stored in a hatch's data to that hatch's current OldId.
            Dictionary<long, long> m_HatchOldNewIDLinks = new Dictionary<long, long>();
            Dictionary<long, long> m_OtherEntityNewIDLinks = new Dictionary<long, long>();
            List<Entity> entityList = new List<Entity>();
            List<PelneRenForAutoCADRack> rackList = new List<PelneRenForAutoCADRack>();
            using (acDoc.LockDocument())
            using (Transaction tr = acDb.TransactionManager.StartTransaction())
            {
               // First pass: hatches carry the serialized components, and other entities are set
               // aside until every hatch link is known.
               foreach (ObjectId entityID in layerObjID)
               {
                  Entity entity = entityID.GetAutoCADEntity(tr);
                  if (entity is Hatch)
                  {
                     PelneRenForAutoCADComponent component = entity.getDataToDump();
                     if (component == null)
                     {
                        continue;
                     }
                     else if (component.EntityID != entityID.OldId)
                     {
                        // A copied hatch carries the same stored ID; the first hatch keeps the
                        // links.
                        if (!m_HatchOldNewIDLinks.ContainsKey(component.EntityID))
                           m_HatchOldNewIDLinks.Add(component.EntityID, entityID.OldId);
                        // From here the component's EntityID is its hatch's current OldId.
                        // Example: a hatch whose data says 100 but whose OldId is now 205 records
                        // the link 100 to 205, and the component takes 205.
                        component.EntityID = entityID.OldId;
                     }

                     // Racks wait until their rows are loaded and remapped, because they are
                     // merged into a row rather than listed.
                     if (component is PelneRenForAutoCADRack)
                     {
                        rackList.Add(component as PelneRenForAutoCADRack);
                     }
                     else
                     {
                        exportCollection.BaseCommCollection.Add(component);
                        // AddtoDocument also makes the name unique within the kind's list.
                        component.AddtoDocument();
                     }
                  }
                  else
                  {
                     entityList.Add(entity);
                  }
               }

               // Second pass: a non-hatch entity whose XData names a remapped hatch ID is
               // rewritten to the new ID, so "100" becomes "205". Entities with no readable ID (0)
               // or an unmapped one are left as they are.
               foreach (Entity entity in entityList)
               {
                  long entityId = 0;
                  long.TryParse(entity.XData.getData(), out entityId);
                  if (entityId != 0)
                  {
                     if (m_HatchOldNewIDLinks.ContainsKey(entityId))
                     {
                        entity.DumpObjectIntoEnity(m_HatchOldNewIDLinks[entityId].ToString());
                     }
                  }
               }

               // Racks stored inside the loaded rows still carry old IDs; this moves them to the
               // new IDs before FindRackRowParent matches on them.
               Doucument.UpdatingRackRowRackWithNewID(m_HatchOldNewIDLinks);

               // Each rack is swapped into its row after the ID remap and then written back to the
               // row entity. A rack whose row is not found is left out, after a message.
               foreach (PelneRenForAutoCADRack rack in rackList)
               {
                  PelneRenForAutoCADRackRow rackRow = Doucument.FindRackRowParent(rack);
                  if (rackRow == null) { System.Windows.Forms.MessageBox.Show("Issue while loading document"); continue; }

                  if (rackRow.RemoveRack(rack))
                     rackRow.Racks.Add(rack);
                  else
                     System.Windows.Forms.MessageBox.Show("Issue migrating rack during open document");

                  // A row's EntityID is its hatch's OldId, so it converts back to an ObjectId to
                  // reach that hatch and store the updated row.
                  ObjectId id = new ObjectId((IntPtr)(Convert.ToInt64(rackRow.EntityID)));
                  Entity entity = id.GetAutoCADEntity(tr);
                  entity.DumpObjectIntoEnity(rackRow);
               }
               tr.Commit();
            }
         }
         catch (System.Exception)
         {
         }
      }

      /// <summary>
      /// Reads the component from every entity on the layer, hatch or not, into a local collection
      /// inside a locked transaction.
      /// </summary>
      private void intialized()
      {
         try
         {


            ObjectIdCollection layerObjID = EntityManager.GetEntitiesOnLayer("PelneRenForAutoCAD");
            ExportCollection exportCollection = new ExportCollection();
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acDb = acDoc.Database;

            using (acDoc.LockDocument())
            using (Transaction tr = acDb.TransactionManager.StartTransaction())
            {
               foreach (ObjectId entityID in layerObjID)
               {
                  Entity entity = entityID.GetAutoCADEntity(tr);
                  PelneRenForAutoCADComponent component = entity.getDataToDump();
                  exportCollection.BaseCommCollection.Add(component);

               }
               tr.Commit();
            }
         }
         catch (System.Exception)
         {
         }
      }

      #endregion
      /// <summary>
      /// Drops the shared instance. The next Doucument read builds empty lists, and the next
      /// Intialized loads as though no drawing had been seen.
      /// </summary>
      public void SetDocumentNull()
      {
         m_PelneRenForAutoCADDocument = null;
      }
   }
}
