/*
 * CRAC component data: the base constructor names it "CRAC" but the type tag is "Crac". The
 * defaults are a cooling capacity of 1 and front flow, and AddtoDocument files it in the CRAC
 * list.
 */
using AutoCADPelneren.Model;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace AutoCADPelneren.Comms
{
   public class PelneRenForAutoCADCRAC : PelneRenForAutoCADComponent
   {
      public PelneRenForAutoCADCRAC()
         : base("CRAC")
      {
         Type = "Crac";
         CracCoolingCapacity = 1;
         CracFlow = FlowType.FrontFlow;
      }


      public double CracCoolingCapacity { get; set; }

      public FlowType CracFlow { get; set; }

   }
}
