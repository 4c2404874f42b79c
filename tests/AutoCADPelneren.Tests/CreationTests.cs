#if NETFRAMEWORK
using System.Linq;
using AutoCADPelneren.Comms;
using Autodesk.AutoCAD.DatabaseServices;
using AutoCADPelneren.Utility;
using Xunit;

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// Components made by the creation loop as the editors set it up: the template, the
    /// component type, the creation mode of the radio buttons and an ObjectCreated handler.
    /// </summary>
    public class CreationTests
    {
        internal static void Create(ComponentTypes type, ChoseSelectionMode mode, PelneRenForAutoCADComponent template, string points)
        {
            CreateModeCommand.DuplicateTheComponentValues = template;
            CreateModeCommand command = CreateModeCommand.Instance();
            command.ComponentCreated = type;
            command.ChoseCreationMode = mode;
            Host.Input(points);
            command.InvokeAllAttachedEvent();
        }

        [Fact]
        public void CracByDiagonalCornersLandsInItsListWithItsData()
        {
            var doc = Host.NewDrawing();
            var template = new PelneRenForAutoCADCRAC { CracCoolingCapacity = 3500, CracFlow = FlowType.UpFlow };
            template.BoundsMax.Y = 2;

            Create(ComponentTypes.CRAC, ChoseSelectionMode.Drawing, template, "10,20\n40,5\n\n");

            var crac = (PelneRenForAutoCADCRAC)Assert.Single(PelneRenForAutoCADDocument.Doucument.CracContainer);
            Assert.Equal(new[] { 10.0, 0, 5 }, new[] { crac.BoundsMin.X, crac.BoundsMin.Y, crac.BoundsMin.Z });
            Assert.Equal(new[] { 40.0, 2, 20 }, new[] { crac.BoundsMax.X, crac.BoundsMax.Y, crac.BoundsMax.Z });
            // The corner marker is gone: the layer holds the outline and the hatch.
            Assert.Equal(2, EntityManager.GetEntitiesOnLayer(CreateModeCommand.layerName).Count);
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var data = (PelneRenForAutoCADCRAC)new ObjectId(new System.IntPtr(crac.EntityID)).GetAutoCADEntity(tr).getDataToDump();
                Assert.Equal(new object[] { 3500.0, FlowType.UpFlow, crac.Name }, new object[] { data.CracCoolingCapacity, data.CracFlow, data.Name });
            }
        }

        internal static PelneRenForAutoCADRackRow RackRow(int racks, FlowDirectionType rowDirection, string points)
        {
            // As RackRowEditor.Load sets the template: count, height, heat load, airflow.
            CreateModeCommand.DuplicateCopy = racks;
            CreateModeCommand.DuplicateFlowDirection = rowDirection;
            Create(ComponentTypes.RackRow, ChoseSelectionMode.Drawing, new PelneRenForAutoCADRackRow(racks, 2, 500, FlowDirectionType.Negative_Y), points);
            return (PelneRenForAutoCADRackRow)PelneRenForAutoCADDocument.Doucument.RackRowContainer.Last();
        }

        static double[] MinX(PelneRenForAutoCADRackRow row)
        {
            return row.Racks.Select(r => r.BoundsMin.X).ToArray();
        }

        [Fact]
        public void RackRowStepsItsRacksAlongTheRowAndIsRedefinedByACountChange()
        {
            var doc = Host.NewDrawing();

            var row = RackRow(3, FlowDirectionType.Positive_X, "0,0\n6,10\n\n");

            Assert.Equal(new[] { 0.0, 6, 12 }, MinX(row));
            Assert.All(row.Racks, r => Assert.Equal(new[] { 0.0, 10, 500 }, new[] { r.BoundsMin.Z, r.BoundsMax.Z, r.HeatLoad }));
            Assert.Equal(new[] { "Rack", "Rack_1", "Rack_2" }, row.Racks.Select(r => r.Name));
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var entities = Drawing.Layer(tr);
                // The row's data hatch comes after its racks' outlines, hatches and arrows.
                Assert.Equal(row.Name, entities.OfType<Hatch>().Last().getDataToDump().Name);
                Assert.Equal(row.EntityID, entities.OfType<Hatch>().Last().ObjectId.OldId);
            }
            AssertDrawnRow(doc, 3);

            CreateModeCommand.DuplicateCopy = 2;
            CreateModeCommand.Instance().reDefinedPreviousRackrow();

            Assert.Equal(new[] { 0.0, 6 }, MinX(row));
            AssertDrawnRow(doc, 2);

            // An even count: each dropped rack is taken out of the row once.
            CreateModeCommand.DuplicateCopy = 6;
            CreateModeCommand.Instance().reDefinedPreviousRackrow();

            Assert.Equal(new[] { 0.0, 6, 12, 18, 24, 30 }, MinX(row));
            Assert.Equal(new[] { "Rack", "Rack_1", "Rack_2", "Rack_3", "Rack_4", "Rack_5" }, row.Racks.Select(r => r.Name));
            AssertDrawnRow(doc, 6);
        }

        /// <summary>
        /// The row keeps one data hatch, which holds its racks, and each rack has its outline,
        /// hatch and arrow; no dropped rack is left behind.
        /// </summary>
        static void AssertDrawnRow(Autodesk.AutoCAD.ApplicationServices.Document doc, int racks)
        {
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var entities = Drawing.Layer(tr);
                var rows = entities.Select(e => e.getDataToDump()).OfType<PelneRenForAutoCADRackRow>();
                Assert.Equal(racks, Assert.Single(rows).RackCount);
                Assert.Equal(racks, entities.OfType<Hatch>().Select(e => e.getDataToDump()).OfType<PelneRenForAutoCADRack>().Count());
                Assert.Equal(racks, entities.OfType<Polyline>().Count());
                Assert.Equal(racks, entities.OfType<MLeader>().Count());
            }
        }

        [Fact]
        public void RoomByInternalPointTakesTheOutlineAndASecondRoomReplacesIt()
        {
            var doc = Host.NewDrawing();
            Drawing.Outline(doc, 0, 0, 100, 80);
            Drawing.Outline(doc, -50, -50, 200, 200);
            // The room's height comes from RoomEditor's height box before it is drawn.
            PelneRenForAutoCADRoom.Instance().BoundsMax.Y = 3;

            Create(ComponentTypes.Room, ChoseSelectionMode.Selection, null, "10,10\n\n");

            var room = PelneRenForAutoCADRoom.Instance();
            Assert.Equal(new[] { 0.0, 0, 100, 80 }, new[] { room.BoundsMin.X, room.BoundsMin.Z, room.BoundsMax.X, room.BoundsMax.Z });
            long first = room.EntityID;

            Create(ComponentTypes.Room, ChoseSelectionMode.Selection, null, "150,150\n\n");

            Assert.Equal(new[] { -50.0, 200 }, new[] { room.BoundsMin.X, room.BoundsMax.X });
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var hatches = Drawing.Layer(tr).OfType<Hatch>();
                Assert.Equal(room.EntityID, Assert.Single(hatches).ObjectId.OldId);
                Assert.NotEqual(first, room.EntityID);
            }

            // RoomEditor's plenum boxes set the heights, then write the room back.
            room.ReturnHeight = 0.5;
            room.SupplyHeight = 0.6;
            Model.EditComponentModel.updateRoom();

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var data = (PelneRenForAutoCADRoom)new ObjectId(new System.IntPtr(room.EntityID)).GetAutoCADEntity(tr).getDataToDump();
                Assert.Equal(new[] { 0.5, 0.6, 3 }, new[] { data.ReturnHeight, data.SupplyHeight, data.BoundsMax.Y });
            }
        }

        [Fact]
        public void PduTileRowAndBlockTakeTheirTemplatesAndNamesStayUnique()
        {
            var doc = Host.NewDrawing();
            Drawing.Outline(doc, 0, 0, 10, 10);
            var pdu = new PelneRenForAutoCADPDU { HeatLoad = 800 };
            pdu.BoundsMax.Y = 1.5;
            var block = new PelneRenForAutoCADRectangularBlock();
            block.BoundsMax.Y = 0.4;

            Create(ComponentTypes.PDU, ChoseSelectionMode.Drawing, pdu, "0,0\n1,1\n2,2\n3,3\n\n");
            Create(ComponentTypes.TileRow, ChoseSelectionMode.Selection, new PelneRenForAutoCADTileRow { PercentOpenArea = 25 }, "5,5\n\n");
            Create(ComponentTypes.Block, ChoseSelectionMode.Drawing, block, "4,4\n6,6\n\n");

            var document = PelneRenForAutoCADDocument.Doucument;
            Assert.Equal(new[] { "PDU", "PDU_1" }, document.PDUContainer.Select(c => c.Name));
            Assert.All(document.PDUContainer.Cast<PelneRenForAutoCADPDU>(), p => Assert.Equal(new[] { 800, 1.5 }, new[] { p.HeatLoad, p.BoundsMax.Y }));
            var tile = (PelneRenForAutoCADTileRow)Assert.Single(document.TileRowContainer);
            Assert.Equal(new[] { 25.0, 10 }, new[] { tile.PercentOpenArea, tile.BoundsMax.X });
            Assert.Equal(0.4, Assert.Single(document.RectangularBlockContainer).BoundsMax.Y);
            Assert.Empty(document.CracContainer);
        }

        [Fact]
        public void RackRowWithACountOfZeroIsStillARowAndTheNextPickAnother()
        {
            var doc = Host.NewDrawing();
            CreateModeCommand.DuplicateFlowDirection = FlowDirectionType.Positive_X;
            CreateModeCommand.DuplicateCopy = 0;

            Create(ComponentTypes.RackRow, ChoseSelectionMode.Drawing, new PelneRenForAutoCADRackRow(1, 2, 500), "0,0\n6,10\n20,0\n26,10\n\n");

            var rows = PelneRenForAutoCADDocument.Doucument.RackRowContainer.Cast<PelneRenForAutoCADRackRow>().ToList();
            Assert.Equal(new[] { 1, 1 }, rows.Select(r => r.RackCount));
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                Assert.Equal(rows.Select(r => r.EntityID), Drawing.Layer(tr).Where(e => e.getDataToDump() is PelneRenForAutoCADRackRow).Select(e => e.ObjectId.OldId));
        }

        [Theory]
        [InlineData(FlowDirectionType.Negative_X, new[] { 10.0, 4, -2 }, new[] { 0.0, 0, 0 })]
        [InlineData(FlowDirectionType.Negative_Y, new[] { 10.0, 10, 10 }, new[] { 0.0, -5, -10 })]
        public void RackRowStepsTheOtherWays(FlowDirectionType rowDirection, double[] minX, double[] minZ)
        {
            Host.NewDrawing();

            var row = RackRow(3, rowDirection, "10,0\n16,5\n\n");

            Assert.Equal(minX, MinX(row));
            Assert.Equal(minZ, row.Racks.Select(r => r.BoundsMin.Z));
        }

        [Fact]
        public void CancelAfterTheFirstCornerLeavesNothingAndEndsTheMode()
        {
            var doc = Host.NewDrawing();
            var template = new PelneRenForAutoCADCRAC();
            template.BoundsMax.Y = 2;

            Create(ComponentTypes.CRAC, ChoseSelectionMode.Drawing, template, "10,20\n\n");

            Assert.Empty(PelneRenForAutoCADDocument.Doucument.CracContainer);
            Assert.Equal(0, EntityManager.GetEntitiesOnLayer(CreateModeCommand.layerName).Count);
            Assert.Equal(ChoseSelectionMode.None, CreateModeCommand.Instance().ChoseCreationMode);
        }
    }
}
#endif
