#if !NETFRAMEWORK
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using AutoCADPelneren.Comms;
using Xunit;

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// ExportModeCommand.write: the zipped Object.xml, on .NET (it reaches the Wizard class).
    /// </summary>
    public class ExportTests
    {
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
        public void WriteZipsUnitsThenComponentsInMetres()
        {
            var doc = Host.NewDrawing(Autodesk.AutoCAD.DatabaseServices.UnitsValue.Millimeters);
            var room = PelneRenForAutoCADRoom.Instance();
            room.BoundsMax.Y = 3000;
            Drawing.Add(doc, room, 0, 0, 10000, 8000);
            var crac = new PelneRenForAutoCADCRAC { CracCoolingCapacity = 3500 };
            crac.BoundsMax.Y = 2000;
            Drawing.Add(doc, crac, 1000, 2000, 3000, 2500);

            XElement[] items = Export(doc);

            Assert.Equal(new[] { "StringValueBase", "Room", "CRAC" }, items.Select(e => e.Name.LocalName));
            Assert.Equal("Millimeters", (string)items[0].Element("Value"));
            Assert.Equal(3.0, (double)items[1].Element("BoundsMax").Element("Y"));
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 2.5 }, new[] {
                (double)items[2].Element("BoundsMin").Element("X"), (double)items[2].Element("BoundsMin").Element("Z"),
                (double)items[2].Element("BoundsMax").Element("X"), (double)items[2].Element("BoundsMax").Element("Z") });
            Assert.Equal(3500, (double)items[2].Element("CracCoolingCapacity"));
        }
    }
}
#endif
