/*
 * Defines the data objects passed between the drawing and the model: a name-and-type base, the
 * component class that the baffle, CRAC, PDU, rack and rectangular block kinds derive from, and an
 * XML wrapper list. Components keep bounds in base length units. Two static factors, reset from
 * the active drawing's INSUNITS by every constructor, convert heights to and from drawing units.
 * Renaming and AddtoDocument keep names unique within each kind's list on the shared
 * PelneRenForAutoCADDocument by appending _1, _2 and so on. Two components are equal when their
 * EntityIDs match, and the document's list lookups and removals depend on this.
 */
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AutoCADPelneren.Comms
{
   /// <summary>
   /// Base record with a display name and a type tag; both constructors set the tag to "Component"
   /// and derived classes overwrite it.
   /// </summary>
   public class PelneRenForAutoCADComm
   {
      public PelneRenForAutoCADComm()
      {
         Name = "Empty";
         Type = "Component";
      }
      public PelneRenForAutoCADComm(string name)
      {
         Name = name;
         Type = "Component";
      }

      public string Name { get; set; }
      public string Type { get; set; }
   }


   /// <summary>
   /// Collection used to export data
   /// </summary>
   public class ExportCollection
   {

      /// <summary>
      /// The list is created up front so Add works at once, as Intialized does when it gathers
      /// loaded components. The XmlElement attributes on the field map each element name to a
      /// concrete type, which lets the serializer write and read the mixed list.
      /// </summary>
      public ExportCollection()
      {
         BaseCommCollection = new List<PelneRenForAutoCADComm>();
      }

      /// <summary>
      /// It holds different objects while serializing using XML, Later it is only used in deserialising
      /// Marking needed for proper deserialise
      /// </summary>
      [System.Xml.Serialization.XmlElement("Room", typeof(PelneRenForAutoCADRoom))]
      [System.Xml.Serialization.XmlElement("Component", typeof(PelneRenForAutoCADComponent))]
      [System.Xml.Serialization.XmlElement("TileRow", typeof(PelneRenForAutoCADTileRow))]
      [System.Xml.Serialization.XmlElement("RackRow", typeof(PelneRenForAutoCADRackRow))]
      [System.Xml.Serialization.XmlElement("CRAC", typeof(PelneRenForAutoCADCRAC))]
      [System.Xml.Serialization.XmlElement("PDU", typeof(PelneRenForAutoCADPDU))]
      [System.Xml.Serialization.XmlElement("Rack", typeof(PelneRenForAutoCADRack))]
      [System.Xml.Serialization.XmlElement("RectangularBlock", typeof(PelneRenForAutoCADRectangularBlock))]
      [System.Xml.Serialization.XmlElement("StringValueBase", typeof(PelneRenForAutoCADStringComm))]
      [System.Xml.Serialization.XmlElement("BaseComm", typeof(PelneRenForAutoCADComm))]
      public List<PelneRenForAutoCADComm> BaseCommCollection;
   }


   /// <summary>
   /// Wrapper around a single component, which the constructor fills with a default component.
   /// </summary>
   public class SerializeObjectFormat
   {
      public SerializeObjectFormat()
      {
         comm = new PelneRenForAutoCADComponent();
      }
      public PelneRenForAutoCADComponent comm;

      /// <summary>
      /// Answers false for any PelneRenForAutoCADComm argument and otherwise falls back to object
      /// reference equality.
      /// </summary>
      public override bool Equals(object obj)
      {
         try
         {
            PelneRenForAutoCADComm obj2 = obj as PelneRenForAutoCADComm;
            if (obj2 != null)
            {
               return false;
            }
            return base.Equals(obj);
         }
         catch (System.Exception)
         {
            return false;
         }
      }
   }
   /// <summary>
   /// Identity and geometry of a placeable component: the bounds hold a box whose Y extent is the
   /// height, and EntityID ties the object to its drawing entities and decides equality.
   /// </summary>
   public class PelneRenForAutoCADComponent : PelneRenForAutoCADComm
   {
      /// <summary>
      /// These factors are shared by every component and overwritten by each constructor, so they
      /// follow whichever drawing was active at the last construction. Both stay 0 until the first
      /// component is built.
      /// </summary>
      public static double converSionFactorfromPrefferedToBaseLength = 0;
      public static double converSionFactorfromBaseToPrefferedLength = 0;

      protected Int64 m_EntityID = 0;

      /// <summary>
      /// OverridedName
      /// </summary>
      public new string Name
      {
         get
         {
            return base.Name;
         }
         // The property hides the base Name with new, so this check and the rename run only when
         // the object is used through a component reference. Code holding it as
         // PelneRenForAutoCADComm, and the base constructor, set base.Name directly. Assigning the
         // current name again does nothing.
         set
         {
            if (value != base.Name)
            {
               setNewName(value);
            }
         }
      }

      /// <summary>
      /// Looks the new name up in the list for this component's kind. If a component with a
      /// different EntityID already uses it, the method tries Name_1, Name_2 and so on until one is
      /// free. Example: with "PDU" and "PDU_1" taken, renaming to "PDU" gives "PDU_2". Kinds with
      /// no list, such as racks and rooms, take the name as given.
      /// </summary>
      private void setNewName(string Name)
      {
         List<PelneRenForAutoCADComponent> container = GetRequiredContainer();

         if (container != null)
         {
            PelneRenForAutoCADComponent component = GetRequiredContainer().Find(x => x.Name == Name);

            if (component != null && component.EntityID != this.EntityID)
            {
               int increment = 0;
               string oldName = Name;
               string nextAllocatedName = "";
               // Suffixes count from the requested name, not from an existing suffix: requesting a
               // taken "Rack_1" yields "Rack_1_1".
               while (component != null)
               {
                  increment++;
                  nextAllocatedName = oldName + "_" + increment;
                  component = GetRequiredContainer().Find(x => x.Name == nextAllocatedName);
               }
               base.Name = nextAllocatedName;
            }
            else
            {
               base.Name = Name;
            }
         }
         else
         {
            base.Name = Name;
         }
      }

      /// <summary>
      /// Named constructor used by the derived kinds. It sets default bounds of (0,0,0) to (1,1,1)
      /// and resets the shared unit factors, so it needs an active drawing because
      /// MdiActiveDocument is dereferenced directly.
      /// </summary>
      public PelneRenForAutoCADComponent(string name)
         : base(name)
      {
         BoundsMin = new PelneRenForAutoCADTripletComm(0, 0, 0);
         BoundsMax = new PelneRenForAutoCADTripletComm(1, 1, 1);

         // The base unit is meters and the preferred unit is the active drawing's INSUNITS value;
         // the two factors are requested in opposite directions.
         converSionFactorfromBaseToPrefferedLength = UnitsConverter.GetConversionFactor(UnitsValue.Meters, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Insunits);
         converSionFactorfromPrefferedToBaseLength = UnitsConverter.GetConversionFactor(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Insunits, UnitsValue.Meters);

      }

      /// <summary>
      /// Parameterless form, which the XML serializer needs. It does the same setup but keeps the
      /// name "Empty" from the base parameterless constructor.
      /// </summary>
      public PelneRenForAutoCADComponent()
      {
         BoundsMin = new PelneRenForAutoCADTripletComm(0, 0, 0);
         BoundsMax = new PelneRenForAutoCADTripletComm(1, 1, 1);
         converSionFactorfromBaseToPrefferedLength = UnitsConverter.GetConversionFactor(UnitsValue.Meters, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Insunits);
         converSionFactorfromPrefferedToBaseLength = UnitsConverter.GetConversionFactor(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Insunits, UnitsValue.Meters);
      }

      public PelneRenForAutoCADTripletComm BoundsMin { get; set; }
      public PelneRenForAutoCADTripletComm BoundsMax { get; set; }

      /// <summary>
      /// Holding id for edit
      /// </summary>
      public virtual Int64 EntityID
      {
         get
         {
            return m_EntityID;
         }
         set
         {
            m_EntityID = value;
         }
      }


      /// <summary>
      /// A rack row returns the rack-row list. A rack (named within its row by AddtoDocument) or a
      /// room returns null.
      /// </summary>
      private List<PelneRenForAutoCADComponent> GetRequiredContainer()
      {
         // Each kind maps to its own list on the shared document. The same mapping is repeated in
         // AddtoDocument and RemoveFromDocument, so adding a kind means changing all three.
         if (this is PelneRenForAutoCADRackRow)
         {
            return PelneRenForAutoCADDocument.Doucument.RackRowContainer;
         }
         else if (this is PelneRenForAutoCADCRAC)
         {
            return PelneRenForAutoCADDocument.Doucument.CracContainer;
         }
         else if (this is PelneRenForAutoCADPDU)
         {
            return PelneRenForAutoCADDocument.Doucument.PDUContainer;
         }
         else if (this is PelneRenForAutoCADRectangularBlock)
         {
            return PelneRenForAutoCADDocument.Doucument.RectangularBlockContainer;
         }
         else if (this is PelneRenForAutoCADTileRow)
         {
            return PelneRenForAutoCADDocument.Doucument.TileRowContainer;
         }
         else if (this is PelneRenForAutoCADBaffle)
         {
            return PelneRenForAutoCADDocument.Doucument.BaffleContainer;
         }
         return null;
      }

      /// <summary>
      /// Registers a new or loaded component with the shared document by kind. List kinds go
      /// through AddToContainer, and a room becomes the current room via SetRoom. A rack is only
      /// renamed against the racks of the given row and is not added to that row here. Any
      /// exception is swallowed.
      /// </summary>
      public void AddtoDocument(PelneRenForAutoCADRackRow rackRow = null)
      {
         try
         {

            if (this is PelneRenForAutoCADRackRow)
            {
               AddToContainer(PelneRenForAutoCADDocument.Doucument.RackRowContainer, this);
            }
            else if (this is PelneRenForAutoCADCRAC)
            {
               AddToContainer(PelneRenForAutoCADDocument.Doucument.CracContainer, this);
            }
            else if (this is PelneRenForAutoCADPDU)
            {
               AddToContainer(PelneRenForAutoCADDocument.Doucument.PDUContainer, this);
            }
            else if (this is PelneRenForAutoCADRectangularBlock)
            {
               AddToContainer(PelneRenForAutoCADDocument.Doucument.RectangularBlockContainer, this);
            }
            else if (this is PelneRenForAutoCADTileRow)
            {
               AddToContainer(PelneRenForAutoCADDocument.Doucument.TileRowContainer, this);
            }
            else if (this is PelneRenForAutoCADBaffle)
            {
               AddToContainer(PelneRenForAutoCADDocument.Doucument.BaffleContainer, this);
            }
            else if (this is PelneRenForAutoCADRoom)
            {
               PelneRenForAutoCADRoom.SetRoom(this as PelneRenForAutoCADRoom);
            }
            else if (this is PelneRenForAutoCADRack)
            {
               // Without a row, a rack keeps its name as is.
               if (rackRow != null)
               {
                  var rackWithSameName = rackRow.Racks.Find(x => x.Name == this.Name);
                  if (rackWithSameName != null)
                  {
                     int increment = 0;
                     string oldName = Name;
                     string nextAllocatedName = "";
                     // This is the same suffix search as setNewName, run against the row's racks:
                     // with "Rack" taken and "Rack_1" free, the rack becomes "Rack_1".
                     while (rackWithSameName != null)
                     {
                        increment++;
                        nextAllocatedName = oldName + "_" + increment;
                        rackWithSameName = rackRow.Racks.Find(x => x.Name == nextAllocatedName);
                     }
                     base.Name = nextAllocatedName;
                  }
               }
            }
         }
         catch (System.Exception)
         {

         }
      }
      /// <summary>
      /// Makes comp's name unique in the container, then appends it. Every call passes this as
      /// comp, so base.Name renames the same object. Writing base.Name skips the renaming setter,
      /// which would search the list again.
      /// </summary>
      private void AddToContainer(List<PelneRenForAutoCADComponent> container, PelneRenForAutoCADComponent comp)
      {
         try
         {
            var componentWithSameName = container.Find(x => x.Name == comp.Name);
            if (componentWithSameName != null)
            {
               int increment = 0;
               string oldName = comp.Name;
               string nextAllocatedName = "";
               while (componentWithSameName != null)
               {
                  increment++;
                  nextAllocatedName = oldName + "_" + increment;
                  componentWithSameName = container.Find(x => x.Name == nextAllocatedName);
               }
               base.Name = nextAllocatedName;
            }
            container.Add(comp);
         }
         catch (System.Exception)
         {
         }
      }

      /// <summary>
      /// A constant hash stays consistent with Equals, which compares only EntityID; all components
      /// then share one bucket in hashed collections.
      /// </summary>
      public override int GetHashCode()
      {
         return 0;
      }

      /// <summary>
      /// Two components are equal when their EntityIDs match, whatever their kind or name.
      /// List.Find, Remove and Contains on the document lists use this, so two components that both
      /// still have ID 0 count as equal.
      /// </summary>
      public override bool Equals(object obj)
      {
         try
         {
            PelneRenForAutoCADComponent obj2 = obj as PelneRenForAutoCADComponent;
            if (obj2 != null)
            {
               if (this.EntityID == obj2.EntityID)
                  return true;
               return false;
            }
            return base.Equals(obj);
         }
         catch (System.Exception)
         {
            return false;
         }
      }

      /// <summary>
      /// The height is BoundsMax.Y minus BoundsMin.Y, times the base-to-preferred factor: bounds
      /// from 0 to 2.5 with a factor of 1000 give 2500. The result is 0 before any component has
      /// been constructed, because the factor starts at 0.
      /// </summary>
      public double GetPrefferredHeight()
      {
         try
         {
            double height = 0;
            // Send values with respect to autocad units :imperial/metric
            height = (BoundsMax.Y - BoundsMin.Y) * converSionFactorfromBaseToPrefferedLength;
            return height;
         }
         catch (System.Exception)
         {
            return 0;
         }
      }

      /// <summary>
      /// Writes only BoundsMax.Y, converting with the reverse factor: 2500 times 0.001 stores 2.5.
      /// Reading back returns the same value only when BoundsMin.Y is 0.
      /// </summary>
      public void SetPrefferredHeight(double value)
      {
         try
         {
            BoundsMax.Y = value * converSionFactorfromPrefferedToBaseLength;
         }
         catch (System.Exception)
         {
         }
      }

      /// <summary>
      /// Answers false for every component; the method is not virtual, so derived kinds cannot
      /// change the answer.
      /// </summary>
      public bool IsContainerComponent()
      {
         return false;
      }
   }
}
