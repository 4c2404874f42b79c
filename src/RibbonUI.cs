namespace AutoCADPelneren
{
    using System;
    using System.Windows.Input;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.Windows;
    using AutoCADPelneren.Comms;

    public class RibbonUI
    {
         public void ShowRibbon()
        {
            try
            {
            }
            catch (System.Exception E)
            {
                
            }
        }

       

        #region RibbonCommandHandler
        /// <summary>
        /// Dispatches ribbon buttons by their Id to the singleton mode commands. An Id that does
        /// not match any case, or a non-button parameter, does nothing.
        /// </summary>
        public class RibbonCommandHandler : ICommand
        {
            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// Always enabled, so CanExecuteChanged is never raised.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                try
                {
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                    if (parameter is RibbonButton)
                    {
                        RibbonButton rib = parameter as RibbonButton;
                        switch (rib.Id)
                        {
                            case "ActivateModeID":
                                {
                                    ActivateModeCommand.Instance().Run();
                                    break;
                                }
                            case "CreateComponentID":
                                {
                                    CreateModeCommand.Instance().Run();
                                    break;
                                }
                            case "EditComponetID":
                                {
                                    EditModeCommand.Instance().Run();
                                    break;
                                }
                            // The case is matched exactly: "ExportId" uses a lowercase "d", unlike
                            // the other IDs.
                            case "ExportId":
                                 {
                                     ExportModeCommand.Instance().Run();
                                     break;
                                 }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                }
            }
        }
        #endregion
    
    }
}
