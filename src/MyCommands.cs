/*
 * Plugin entry point for AutoCAD. Loading builds the ribbon, and several commands all lead to
 * PlayWizard. PlayWizard subscribes a document-activation handler and runs the wizard. That
 * handler reinitialises per-document state for the new drawing, or closes the palette and clears
 * that state when no document is active.
 */
namespace AutoCADPelneren
{
    using Autodesk.AutoCAD.Runtime;
    
    using Autodesk.AutoCAD.DatabaseServices;
    

    using Autodesk.AutoCAD.ApplicationServices;
    using AutoCADPelneren.Comms;
    using DatabaseServices = Autodesk.AutoCAD.DatabaseServices;

    

    public class MyCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// Registers the same global name as MyPickFirst, which the host may keep instead of that
        /// one, so it opens the wizard too.
        /// </summary>
       [Autodesk.AutoCAD.Runtime.CommandMethod("BralaDex", "_EXPORTPELNEREN", "_EXPORTPELNEREN", CommandFlags.Modal)]
        public void MyCommand()
        {
            PlayWizard();
        }

        /// <summary>
        /// UsePickSet lets the command receive objects selected before it started.
        /// </summary>
        [CommandMethod("MyGroup", "_EXPORTPELNEREN", "_EXPORTPELNEREN",CommandFlags.UsePickSet)]
        public void MyPickFirst()
        {
            // Only AutoCAD runtime exceptions are caught here; other exception types reach the
            // host.
            try
            {
               
                PlayWizard();

               
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
               
            }
        }

        [CommandMethod("PlayWizard")]
        static void PlayWizard()
        {
            try
            {
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = acDoc.Database;
                // Removed first, so that repeated runs leave one handler for each activation.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated -= new DocumentCollectionEventHandler(DocumentActivated);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentActivated);

                // The wizard runs after the handler is in place, so later document switches
                // refresh it.
                Wizard.Run();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception E)
            {
                // Runtime exceptions are thrown on to the caller, where MyPickFirst and
                // PopulateTab swallow them while MyCommand lets them through.
                throw E;
            }
        }

        /// <summary>
        /// With a document, its state is initialised before the wizard refreshes; with none, the
        /// palette is closed and the stored document cleared.
        /// </summary>
        public static void DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                
                if (e.Document != null)
                { 
                    PelneRenForAutoCADDocument.Intialized(e.Document);
                    Wizard.Refresh();
                }

                else

                {
                    Pallete.ClosePallete();
                    if (PelneRenForAutoCADDocument.Doucument != null)
                    PelneRenForAutoCADDocument.Doucument.SetDocumentNull();

                }

            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                
            }
        }

       

        /// <summary>
        /// A further command name that opens the wizard, with runtime errors swallowed.
        /// </summary>
        [CommandMethod("PopulateTab")]
        public static void PopulateTab()
        {
            try
            {
                PlayWizard();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                
            }
        }

        #region Member Functions
        /// <summary>
        /// Executed when the plugin is loaded
        /// </summary>
        void IExtensionApplication.Initialize()
        {
            try
            {
                // ShowRibbon catches its own exceptions, so this catch rarely fires.
                new RibbonUI().ShowRibbon();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
        }

        /// <summary>
        /// Executed when the plugin is unloaded
        /// </summary>
        void IExtensionApplication.Terminate()
        {
            // Nothing is released on unload.
            try
            { 
            }
            catch (Autodesk.AutoCAD.Runtime.Exception Ex)
            {
            }
        }
        #endregion

    }
}
