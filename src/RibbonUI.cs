/*
 * Builds the plugin's ribbon tab and routes its button clicks. ShowRibbon creates one panel whose
 * buttons each get a RibbonCommandHandler. When a button is pressed, Execute switches on the
 * button's Id and runs the matching singleton mode command. A button whose Id has no case does
 * nothing.
 */
namespace AutoCADPelneren
{
    using System;
    using System.Windows.Input;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.Windows;
    using AutoCADPelneren.Comms;

    public class RibbonUI
    {
         /// <summary>
         /// Adds one tab with one panel holding the four buttons, whose Ids are the ones the
         /// command handler switches on.
         /// </summary>
         public void ShowRibbon()
        {
            try
            {
                RibbonTab tab = new RibbonTab();
                tab.Id = "PelneRenForAutoCAD";
                tab.Title = "PelneRen for AutoCad";
                RibbonPanelSource source = new RibbonPanelSource();
                source.Title = "PelneRen";
                RibbonPanel panel = new RibbonPanel();
                panel.Source = source;
                tab.Panels.Add(panel);
                // Each row pairs a button Id with its visible label; a new row adds a button, but
                // it stays inert until Execute has a case with the same Id string.
                string[,] buttons = { { "ActivateModeID", "Activate" }, { "CreateComponentID", "Create" }, { "EditComponetID", "Edit" }, { "ExportId", "Export" } };
                for (int i = 0; i < buttons.GetLength(0); i++)
                {
                    RibbonButton button = new RibbonButton();
                    button.Id = buttons[i, 0];
                    button.Text = buttons[i, 1];
                    button.ShowText = true;
                    // Each button gets its own handler object; the handler keeps no state, so all
                    // of them behave the same.
                    button.CommandHandler = new RibbonCommandHandler();
                    source.Items.Add(button);
                }
                // The tab is added only after all buttons are in place.
                ComponentManager.Ribbon.Tabs.Add(tab);
            }
            catch (System.Exception E)
            {
                
            }
        }

       

        #region RibbonCommandHandler
        public class RibbonCommandHandler : ICommand
        {
            /// <summary>
            /// Never raised, because CanExecute always returns true and buttons are always enabled.
            /// </summary>
            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// Only a RibbonButton parameter is acted on; any other parameter, or an Id with no
            /// case, does nothing, and exceptions from the commands are swallowed.
            /// </summary>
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
                            case "ExportId":
                                 {
                                     // Export shows its own dialog and message boxes.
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
