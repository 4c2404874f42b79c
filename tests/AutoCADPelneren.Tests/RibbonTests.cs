#if NETFRAMEWORK
using System.Linq;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Model;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Xunit;

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// The plug-in as the host loads it: Initialize builds the ribbon, whose buttons run through
    /// RibbonUI.RibbonCommandHandler.
    /// </summary>
    public class RibbonTests
    {
        internal static RibbonButton Load(string id)
        {
            ((IExtensionApplication)new MyCommands()).Initialize();
            return ComponentManager.Ribbon.Tabs.Last().Panels.Single().Source.Items.OfType<RibbonButton>().Single(b => b.Id == id);
        }

        internal static void Click(RibbonButton button)
        {
            button.CommandHandler.Execute(button);
        }

        [Fact]
        public void InitializeBuildsTheTabAndActivateTogglesTheOverlay()
        {
            var doc = Host.NewDrawing();
            var hatch = Drawing.Add(doc, new PelneRenForAutoCADCRAC(), 0, 0, 10, 10);
            HideComponent.HideComponentOfType(ComponentTypes.Component);

            RibbonButton activate = Load("ActivateModeID");

            var buttons = ComponentManager.Ribbon.Tabs.Last().Panels.Single().Source.Items.Cast<RibbonButton>().ToList();
            Assert.Equal(new[] { "ActivateModeID", "CreateComponentID", "EditComponetID", "ExportId" }, buttons.Select(b => b.Id));
            Assert.All(buttons, b => Assert.IsType<RibbonUI.RibbonCommandHandler>(b.CommandHandler));
            Assert.False(hatch.Visible);
            Click(activate);
            Assert.True(hatch.Visible);
            Click(activate);
            Assert.False(hatch.Visible);
        }

        [Fact]
        public void CreateButtonRunsTheCreationLoopForTheChosenComponent()
        {
            Host.NewDrawing();
            var template = new PelneRenForAutoCADPDU { HeatLoad = 300 };
            template.BoundsMax.Y = 1;
            CreateModeCommand.DuplicateTheComponentValues = template;
            CreateModeCommand.Instance().ComponentCreated = ComponentTypes.PDU;
            CreateModeCommand.Instance().ChoseCreationMode = ChoseSelectionMode.Drawing;
            Host.Input("0,0\n3,2\n\n");

            Click(Load("CreateComponentID"));

            var pdu = (PelneRenForAutoCADPDU)Assert.Single(PelneRenForAutoCADDocument.Doucument.PDUContainer);
            Assert.Equal(new[] { 300.0, 3, 2 }, new[] { pdu.HeatLoad, pdu.BoundsMax.X, pdu.BoundsMax.Z });
        }
    }
}
#endif
