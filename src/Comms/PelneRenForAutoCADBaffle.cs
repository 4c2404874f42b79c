/*
 * Baffle component data: the base constructor names it "Baffle", the type tag is set to match, and
 * PercentOpenArea starts at 1. AddtoDocument files it in the baffle list.
 */
using AutoCADPelneren.Model;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace AutoCADPelneren.Comms
{
   public class PelneRenForAutoCADBaffle : PelneRenForAutoCADComponent
   {
      public PelneRenForAutoCADBaffle()
         : base("Baffle")
      {
         Type = "Baffle";
         PercentOpenArea = 1;
      }

      public double PercentOpenArea { get; set; }
   }
}
