/*
 * Rectangular block component data: named and tagged "RectangularBlock", with a public
 * m_CRACHeatLoad string that starts as "Check". AddtoDocument files it in the rectangular block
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
   public class PelneRenForAutoCADRectangularBlock : PelneRenForAutoCADComponent
   {

      public string m_CRACHeatLoad;

      public PelneRenForAutoCADRectangularBlock()
         : base("RectangularBlock")
      {
         Type = "RectangularBlock";
         m_CRACHeatLoad = "Check";
      }

   }
}
