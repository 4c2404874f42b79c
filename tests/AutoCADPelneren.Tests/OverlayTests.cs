#if NETFRAMEWORK
using System;
using System.Collections.Generic;
using System.Linq;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Model;
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// What the lists and the overlay buttons do to the drawing: highlight, hide and show.
    /// </summary>
    public class OverlayTests
    {
        static Hatch HatchOf(Transaction tr, PelneRenForAutoCADComponent comp)
        {
            return (Hatch)new ObjectId(new IntPtr(comp.EntityID)).GetAutoCADEntity(tr);
        }

        static PelneRenForAutoCADComponent Make(ComponentTypes type, PelneRenForAutoCADComponent template, string points)
        {
            template.BoundsMax.Y = 1;
            CreationTests.Create(type, ChoseSelectionMode.Drawing, template, points);
            return template is PelneRenForAutoCADCRAC ? PelneRenForAutoCADDocument.Doucument.CracContainer.Last() : PelneRenForAutoCADDocument.Doucument.PDUContainer.Last();
        }

        [Fact]
        public void SelectedHatchesAreHighlightedAndGetTheirColourBack()
        {
            var doc = Host.NewDrawing();
            var first = Make(ComponentTypes.CRAC, new PelneRenForAutoCADCRAC(), "0,0\n1,1\n\n");
            var second = Make(ComponentTypes.CRAC, new PelneRenForAutoCADCRAC(), "2,2\n3,3\n\n");
            var other = Make(ComponentTypes.PDU, new PelneRenForAutoCADPDU(), "4,4\n5,5\n\n");
            Color crac = CreateModeCommand.ChoseColorForTypes(ComponentTypes.CRAC);

            SelectionModel.SelectObject(new List<string> { first.EntityID.ToString(), other.EntityID.ToString() });

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                Assert.All(new[] { first, other }, c => Assert.Equal(Color.FromRgb(255, 255, 153), HatchOf(tr, c).Color));
                Assert.Equal(crac, HatchOf(tr, second).Color);
            }

            // A new selection gives each of the last ones its own colour back first.
            SelectionModel.SelectObject(new List<string> { second.EntityID.ToString() });
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                Assert.Equal(crac, HatchOf(tr, first).Color);
                Assert.Equal(CreateModeCommand.ChoseColorForTypes(ComponentTypes.PDU), HatchOf(tr, other).Color);
            }

            SelectionModel.RemoveAllSelection();
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                Assert.Equal(crac, HatchOf(tr, second).Color);
        }

        [Fact]
        public void HidingATypeHidesItsHatchesAndOutlinesOnly()
        {
            var doc = Host.NewDrawing();
            var crac = Make(ComponentTypes.CRAC, new PelneRenForAutoCADCRAC(), "0,0\n1,1\n\n");
            var pdu = Make(ComponentTypes.PDU, new PelneRenForAutoCADPDU(), "4,4\n5,5\n\n");
            CreationTests.RackRow(2, FlowDirectionType.Positive_X, "10,0\n16,10\n\n");

            Assert.True(HideComponent.ComponetVisible(ComponentTypes.Component));
            HideComponent.HideComponentOfType(ComponentTypes.CRAC);
            HideComponent.HideComponentOfType(ComponentTypes.RackRow);

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                Assert.False(HatchOf(tr, crac).Visible);
                Assert.True(HatchOf(tr, pdu).Visible);
                var outlines = Drawing.Layer(tr).OfType<Polyline>();
                Assert.Equal(new[] { false, true, false, false }, outlines.Select(p => p.Visible));
                Assert.All(Drawing.Layer(tr).OfType<MLeader>(), arrow => Assert.False(arrow.Visible));
            }
            Assert.False(HideComponent.ComponetVisible(ComponentTypes.CRAC));
            Assert.True(HideComponent.ComponetVisible(ComponentTypes.PDU));

            HideComponent.ShowComponentOfType(ComponentTypes.CRAC);

            using (var tr = doc.Database.TransactionManager.StartTransaction())
                Assert.True(HatchOf(tr, crac).Visible);
            Assert.True(HideComponent.ComponetVisible(ComponentTypes.CRAC));
        }
    }
}
#endif
