using System;
using System.IO;
using System.Linq;
using AutoCADPelneren.Comms;
using Xunit;
#if !NETFRAMEWORK
using System.IO.Compression;
using System.Xml.Linq;
#endif

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// The export: ValidateExport on Mono; write, the zipped Object.xml, on .NET (it reaches the
    /// Wizard class).
    /// </summary>
    public class ExportTests
    {
#if NETFRAMEWORK
        static ExportCollection Collection(params PelneRenForAutoCADComm[] items)
        {
            var collection = new ExportCollection();
            collection.BaseCommCollection.AddRange(items);
            return collection;
        }

        static PelneRenForAutoCADComponent Box<T>(double minX, double maxX, double maxY) where T : PelneRenForAutoCADComponent, new()
        {
            var comp = new T();
            comp.BoundsMin.X = minX;
            comp.BoundsMax.X = maxX;
            comp.BoundsMin.Z = 1;
            comp.BoundsMax.Z = 2;
            comp.BoundsMax.Y = maxY;
            return comp;
        }

        [Fact]
        public void ValidateExportNamesWhatLeavesTheRoomAndLetsBlocksIntoThePlenums()
        {
            Host.NewDrawing();
            var room = PelneRenForAutoCADRoom.Instance();
            room.BoundsMax.X = 10;
            room.BoundsMax.Z = 8;
            room.BoundsMax.Y = 3;
            room.ReturnHeight = 0.5;
            room.SupplyHeight = 0.6;
            var command = ExportModeCommand.Instance();

            // Rack rows are not bounds-checked; a block may reach 3 + 0.5 + 0.6 high.
            Assert.True(command.ValidateExport(Collection(room, Box<PelneRenForAutoCADRectangularBlock>(1, 2, 4.1), Box<PelneRenForAutoCADRackRow>(-5, 20, 9))));
            Assert.False(command.ValidateExport(Collection(Box<PelneRenForAutoCADCRAC>(1, 2, 1))));
            Assert.False(command.ValidateExport(Collection(room, Box<PelneRenForAutoCADCRAC>(-1, 2, 3.5), Box<PelneRenForAutoCADRectangularBlock>(1, 11, 4.2))));

            var list = typeof(ExportModeCommand).GetField("OofB_ComponentList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal("CRAC going out of room in  Negative X-dir, Positive Y-dir,|RectangularBlock going out of room in  Positive X-dir, Positive Y-dir,|", list.GetValue(command));
            // Export clears the list once it has shown it.
            list.SetValue(command, null);
        }
#else
        static XElement[] Export(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            string file = Path.Combine(folder, "room.cfa");
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                Assert.True(ExportModeCommand.Instance().write(EntityManager.GetEntitiesOnLayer(CreateModeCommand.layerName), file, tr));
            using (ZipArchive zip = ZipFile.OpenRead(file))
            using (Stream xml = zip.GetEntry("Object.xml").Open())
                return XDocument.Load(xml).Root.Elements().ToArray();
        }

        [Fact]
        public void WriteZipsUnitsThenComponentsInMetresAndEachRackRowOnce()
        {
            var doc = Host.NewDrawing(Autodesk.AutoCAD.DatabaseServices.UnitsValue.Millimeters);
            var room = PelneRenForAutoCADRoom.Instance();
            room.BoundsMax.Y = 3000;
            room.ReturnHeight = 500;
            Drawing.Add(doc, room, 0, 0, 10000, 8000);
            var crac = new PelneRenForAutoCADCRAC { CracCoolingCapacity = 3500 };
            crac.BoundsMax.Y = 2000;
            crac.AddtoDocument();
            Drawing.Add(doc, crac, 1000, 2000, 3000, 2500);
            var row = new PelneRenForAutoCADRackRow(2, 2000);
            Drawing.Add(doc, row.Racks[0], 5000, 0, 6000, 1000);
            Drawing.Add(doc, row.Racks[1], 6000, 0, 7000, 1000);
            Drawing.Add(doc, row, 5000, 0, 7000, 1000);
            Drawing.Add(doc, row, 5000, 0, 7000, 1000);
            // A second CRAC, named CRAC_1 by the list as Intialized fills it.
            var second = new PelneRenForAutoCADCRAC();
            second.AddtoDocument();
            Drawing.Add(doc, second, 8000, 0, 9000, 1000);

            XElement[] items = Export(doc);

            Assert.Equal(new[] { "StringValueBase", "Room", "CRAC", "RackRow", "CRAC" }, items.Select(e => e.Name.LocalName));
            Assert.Equal(new[] { "CRAC", "CRAC_1" }, new[] { (string)items[2].Element("Name"), (string)items[4].Element("Name") });
            Assert.Equal("Millimeters", (string)items[0].Element("Value"));
            Assert.Equal(new[] { 3.0, 0.5 }, new[] { (double)items[1].Element("BoundsMax").Element("Y"), (double)items[1].Element("ReturnHeight") });
            Assert.Equal(new[] { 5.0, 6 }, items[3].Element("Racks").Elements().Select(r => (double)r.Element("BoundsMin").Element("X")));
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 2.5 }, new[] {
                (double)items[2].Element("BoundsMin").Element("X"), (double)items[2].Element("BoundsMin").Element("Z"),
                (double)items[2].Element("BoundsMax").Element("X"), (double)items[2].Element("BoundsMax").Element("Z") });
            Assert.Equal(3500, (double)items[2].Element("CracCoolingCapacity"));
        }
#endif
    }
}
