/*
 * PDU component data: named and tagged "PDU", with a heat load that starts at 1. AddtoDocument
 * files it in the PDU list.
 */
using AutoCADPelneren.Model;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace AutoCADPelneren.Comms
{
   public class PelneRenForAutoCADPDU : PelneRenForAutoCADComponent
   {

      public PelneRenForAutoCADPDU()
         : base("PDU")
      {
         Type = "PDU";
         HeatLoad = 1;
      }

      /// <summary>
      /// Heat Load of PDU
      /// </summary>
      public double HeatLoad { get; set; }
   }
}
