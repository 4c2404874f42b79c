#if !NETFRAMEWORK
using System;
using System.Data;
using System.Linq;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Model;
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// The edit table (Wizard.CreateTable) and EditComponentModel, as EditComponent joins them, on
    /// .NET (it reaches the Wizard class).
    /// </summary>
    public class EditTests
    {
        static T Data<T>(Autodesk.AutoCAD.ApplicationServices.Document doc, long id) where T : PelneRenForAutoCADComponent
        {
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                return (T)new ObjectId(new IntPtr(id)).GetAutoCADEntity(tr).getDataToDump();
        }

        static PelneRenForAutoCADCRAC Crac(Autodesk.AutoCAD.ApplicationServices.Document doc, double x)
        {
            var crac = new PelneRenForAutoCADCRAC { CracCoolingCapacity = 1000 };
            crac.BoundsMax.Y = 2;
            Drawing.Add(doc, crac, x, 0, x + 1, 1);
            crac.AddtoDocument();
            return crac;
        }

        [Fact]
        public void TableEditsReachTheComponentsAndTheirHatches()
        {
            var doc = Host.NewDrawing();
            var first = Crac(doc, 0);
            var second = Crac(doc, 5);
            DataTable table = Wizard.CreateTable(ComponentTypes.CRAC);
            table.AcceptChanges();

            DataRowView line = table.DefaultView[0];
            line["Capacity (W)"] = 5000;
            line["Height"] = 2.5;
            EditComponentModel.updateComponent(line, Stage.CRAC);

            Assert.Equal(new[] { 5000, 2.5 }, new[] { first.CracCoolingCapacity, first.BoundsMax.Y });
            Assert.Equal(5000, Data<PelneRenForAutoCADCRAC>(doc, first.EntityID).CracCoolingCapacity);
            Assert.Equal(1000, second.CracCoolingCapacity);

            // The bulk row (EditComponent's top grid) goes to every marked line; its empty
            // Height leaves the heights as they are.
            DataTable bulk = table.Clone();
            bulk.Rows.Add(bulk.NewRow());
            bulk.AcceptChanges();
            bulk.DefaultView[0]["Capacity (W)"] = 7000;
            var marked = table.DefaultView.Cast<DataRowView>().ToDictionary(v => (string)v["EntityID"]);
            EditComponentModel.UpdateMultiComponent(bulk.DefaultView[0], marked, Stage.CRAC);

            Assert.Equal(new[] { 7000.0, 7000 }, new[] { first, second }.Select(c => Data<PelneRenForAutoCADCRAC>(doc, c.EntityID).CracCoolingCapacity));
            Assert.Equal(new[] { 2.5, 2 }, new[] { first, second }.Select(c => c.BoundsMax.Y));

            // A rack's line rewrites its row too.
            var row = new PelneRenForAutoCADRackRow(2, 2, 300);
            Drawing.Add(doc, row.Racks[0], 10, 0, 11, 1);
            Drawing.Add(doc, row.Racks[1], 11, 0, 12, 1);
            Drawing.Add(doc, row, 10, 0, 12, 1);
            row.AddtoDocument();
            DataTable racks = Wizard.CreateTable(ComponentTypes.RackRow);
            racks.AcceptChanges();
            racks.DefaultView[2]["Load (W)"] = 750;
            // A rack may take its row's name: racks are named within their row.
            racks.DefaultView[2]["Name"] = row.Name;
            EditComponentModel.updateComponent(racks.DefaultView[2], Stage.RackRow);

            Assert.Equal(new[] { 300.0, 750 }, Data<PelneRenForAutoCADRackRow>(doc, row.EntityID).Racks.Select(r => r.HeatLoad));
            Assert.Equal(row.Name, row.Racks[1].Name);
            Assert.Equal(750, Data<PelneRenForAutoCADRack>(doc, row.Racks[1].EntityID).HeatLoad);
        }
    }
}
#endif
