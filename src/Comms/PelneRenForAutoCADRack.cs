/*
 * Rack component data: heat load, height, airflow direction, a parent entity ID and an attached
 * leader. Racks live inside rack rows, not a document list, so AddtoDocument only checks names
 * against a given row.
 */
using AutoCADPelneren.Model;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace AutoCADPelneren.Comms
{
   public class PelneRenForAutoCADRack : PelneRenForAutoCADComponent
   {
      /// <summary>
      /// Height goes straight into BoundsMax.Y without unit conversion, unlike SetPrefferredHeight.
      /// </summary>
      public PelneRenForAutoCADRack(double defaultHeatload = 1, int defaultHeight = 1, FlowDirectionType defaultdirectionType = FlowDirectionType.Negative_X)
         : base("Rack")
      {
         Type = "Rack";
         this.HeatLoad = defaultHeatload;
         this.BoundsMax.Y = defaultHeight;
         FlowDirection = defaultdirectionType;
      }
      public PelneRenForAutoCADRack()
         : base("Rack")
      {
         Type = "Rack";
         this.HeatLoad = 1;
         this.BoundsMax.Y = 1;
         this.FlowDirection = FlowDirectionType.Negative_X;
      }

      /// <summary>
      /// Copies only heat load, height and flow direction; name, EntityID, ParentEntityID and
      /// AttachedLeader keep their defaults.
      /// </summary>
      public PelneRenForAutoCADRack(PelneRenForAutoCADRack rack)
         : base("Rack")
      {
         Type = "Rack";
         this.HeatLoad = rack.HeatLoad;
         this.BoundsMax.Y = rack.BoundsMax.Y;
         this.FlowDirection = rack.FlowDirection;
      }

      public Int64 ParentEntityID { get; set; }
      public double HeatLoad { get; set; }

      public FlowDirectionType FlowDirection { get; set; }

      public string AttachedLeader { get; set; }

   }
}
