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
        static CreationTests()
        {
            CreateModeCommand.ObjectCreated += comp => { };
        }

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
    }
}
#endif
