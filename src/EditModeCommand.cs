/*
 * Opens the room editor in a palette titled "Edit". Instance creates one shared command object on
 * first use, without locking. Each Run builds a new RoomEditor and hands it to Pallete.AddPallete.
 */
using AutoCADPelneren.Comms;
using AutoCADPelneren.Forms.Editors;
using AutoCADPelneren.Model;
using AutoCADPelneren.Utility;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using System.Windows.Controls;

namespace AutoCADPelneren {
    internal class EditModeCommand {
        private static EditModeCommand m_Insatance;

        public static EditModeCommand Instance() {
            if (m_Insatance == null)
                m_Insatance = new EditModeCommand();
            return m_Insatance;
        }

        public void Run() {
            RoomEditor roomEdit = new RoomEditor();
            Pallete.AddPallete(roomEdit, "Edit");
        }
    }
}
