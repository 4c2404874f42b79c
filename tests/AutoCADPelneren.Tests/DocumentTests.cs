#if NETFRAMEWORK
using System;
using System.Linq;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// The document model against the drawing: reading it back, and erasing from a list or from
    /// the drawing.
    /// </summary>
    public class DocumentTests
    {
        static PelneRenForAutoCADCRAC Crac(string points)
        {
            var template = new PelneRenForAutoCADCRAC { CracCoolingCapacity = 4200 };
            template.BoundsMax.Y = 2;
            CreationTests.Create(ComponentTypes.CRAC, ChoseSelectionMode.Drawing, template, points);
            return (PelneRenForAutoCADCRAC)PelneRenForAutoCADDocument.Doucument.CracContainer.Last();
        }

        [Fact]
        public void IntializedReadsTheDrawingBackWithRacksFromTheirOwnHatches()
        {
            var doc = Host.NewDrawing();
            Crac("0,0\n2,1\n\n");
            var row = CreationTests.RackRow(3, FlowDirectionType.Positive_Y, "10,0\n16,4\n\n");
            // A rack's own hatch holds a heat load its row's copy does not.
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var rack = new PelneRenForAutoCADRack(row.Racks[1]) { Name = row.Racks[1].Name };
                rack.BoundsMin = row.Racks[1].BoundsMin;
                rack.HeatLoad = 900;
                new ObjectId(new IntPtr(row.Racks[1].EntityID)).GetAutoCADEntity(tr).DumpObjectIntoEnity(rack);
                tr.Commit();
            }

            PelneRenForAutoCADDocument.Doucument.SetDocumentNull();
            PelneRenForAutoCADDocument.Intialized(doc);

            var document = PelneRenForAutoCADDocument.Doucument;
            var crac = (PelneRenForAutoCADCRAC)Assert.Single(document.CracContainer);
            Assert.Equal(new object[] { "CRAC", 4200.0, 2.0 }, new object[] { crac.Name, crac.CracCoolingCapacity, crac.BoundsMax.Y });
            var loaded = (PelneRenForAutoCADRackRow)Assert.Single(document.RackRowContainer);
            Assert.Equal(row.EntityID, loaded.EntityID);
            Assert.Equal(new[] { "Rack", "Rack_1", "Rack_2" }, loaded.Racks.Select(r => r.Name));
            Assert.Equal(new[] { 0.0, 4, 8 }, loaded.Racks.Select(r => r.BoundsMin.Z));
            Assert.Equal(new[] { 500.0, 900, 500 }, loaded.Racks.Select(r => r.HeatLoad));
        }

        [Fact]
        public void IntializedGivesAHatchThatMovedItsNewIdAndRelinksItsOutline()
        {
            var doc = Host.NewDrawing();
            var crac = new PelneRenForAutoCADCRAC();
            var hatch = Drawing.Add(doc, crac, 0, 0, 1, 1);
            // The data as an earlier session wrote it, under the hatch's id of then.
            crac.EntityID = 77;
            hatch.XData = new ResultBuffer(new TypedValue(1001, "PelneRenForAutoCAD"), new TypedValue(1000, Newtonsoft.Json.JsonConvert.SerializeObject(crac)));
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                Drawing.Layer(tr).OfType<Polyline>().Single().DumpObjectIntoEnity("77");
                tr.Commit();
            }
            // A copy of that hatch carries the same data.
            Drawing.Add(doc, new PelneRenForAutoCADCRAC(), 2, 0, 3, 1).XData = hatch.XData;

            PelneRenForAutoCADDocument.Doucument.SetDocumentNull();
            PelneRenForAutoCADDocument.Intialized(doc);

            var loaded = PelneRenForAutoCADDocument.Doucument.CracContainer[0];
            Assert.Equal(2, PelneRenForAutoCADDocument.Doucument.CracContainer.Count);
            Assert.Equal(hatch.ObjectId.OldId, loaded.EntityID);
            PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(loaded);
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                Assert.Single(Drawing.Layer(tr).OfType<Polyline>());
        }

        [Fact]
        public void ErasingARackRowFromItsListTakesItsRacksAndArrows()
        {
            var doc = Host.NewDrawing();
            var crac = Crac("20,0\n22,1\n\n");
            var row = CreationTests.RackRow(2, FlowDirectionType.Negative_X, "0,0\n6,10\n\n");

            // As RackRowEditor's Erase does for a rack row: each of its racks in turn.
            foreach (var rack in row.Racks.ToList())
            {
                EntityManager.RemoveEntity(rack.EntityID.ToString());
                PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(rack);
                PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(rack);
                // The row's data hatch lists the racks left, and goes with the last.
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                    Assert.Equal(row.Racks.Select(r => r.EntityID), Drawing.Layer(tr).Select(e => e.getDataToDump()).OfType<PelneRenForAutoCADRackRow>().SelectMany(r => r.Racks).Select(r => r.EntityID));
            }

            Assert.Empty(PelneRenForAutoCADDocument.Doucument.RackRowContainer);
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var left = Drawing.Layer(tr);
                Assert.Empty(left.OfType<MLeader>());
                Assert.Equal(new[] { crac.EntityID }, left.OfType<Hatch>().Select(h => h.ObjectId.OldId));
                Assert.Single(left.OfType<Polyline>());
            }
        }

        [Fact]
        public void ErasingAHatchInTheDrawingRemovesItsComponentAndOutline()
        {
            var doc = Host.NewDrawing();
            var crac = Crac("0,0\n2,1\n\n");
            var kept = Crac("5,5\n7,6\n\n");

            Entity hatch, outline;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                outline = Drawing.Layer(tr).OfType<Polyline>().First();
                hatch = new ObjectId(new IntPtr(crac.EntityID)).GetAutoCADEntity(tr);
                hatch.Erase();
                tr.Commit();
            }

            Assert.Equal(kept, Assert.Single(PelneRenForAutoCADDocument.Doucument.CracContainer));
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var left = Drawing.Layer(tr);
                Assert.Equal(new[] { kept.EntityID }, left.OfType<Hatch>().Select(h => h.ObjectId.OldId));
                Assert.Single(left.OfType<Polyline>());
            }

            // The host's undo brings both back; the hatch coming back erases nothing.
            outline.Erase(false);
            hatch.Erase(false);
            Assert.False(outline.IsErased);
        }
    }
}
#endif
