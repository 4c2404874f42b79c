using System;
using System.IO;
using System.Reflection;
using AutoCADPelneren.Comms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoCADPelneren.Tests
{
    /// <summary>
    /// The host's part in the tests: a new drawing for each test, with the plug-in's document
    /// model dropped so that it follows the new drawing.
    /// </summary>
    static class Host
    {
        static int s_Drawings;

        static Host()
        {
            // The editors subscribe to ObjectCreated; creation needs a subscriber.
            CreateModeCommand.ObjectCreated += comp => { };
#if NETFRAMEWORK
            // The user's first step is the wizard command; Mono, which has no WPF, fails it, and
            // from then on a method naming Wizard fails only at its Wizard call.
            try
            {
                typeof(MyCommands).GetMethod("PlayWizard", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            catch (Exception)
            {
            }
#endif
        }

        public static Document NewDrawing(UnitsValue units = UnitsValue.Millimeters)
        {
            Document doc = Application.DocumentManager.Add("Test" + (++s_Drawings) + ".dwg");
            doc.Database.Insunits = units;
            PelneRenForAutoCADDocument.Doucument.SetDocumentNull();
            PelneRenForAutoCADRoom.SetRoom(null);
            return doc;
        }

        public static void Input(string lines)
        {
            Console.SetIn(new StringReader(lines));
        }
    }
}
