/*
 * Holds one shared room component, which Instance creates lazily and SetRoom can replace; passing
 * null to SetRoom makes the next Instance call build a fresh room with zero heights.
 */
using System;

namespace AutoCADPelneren.Comms
{
	public class PelneRenForAutoCADRoom : PelneRenForAutoCADComponent
	{
		private static PelneRenForAutoCADRoom m_Room;

		public static PelneRenForAutoCADRoom Instance()
		{
			if ( m_Room == null ) {
				m_Room = new PelneRenForAutoCADRoom();
			}

			return m_Room;
		}

		private PelneRenForAutoCADRoom() : base("Room")
		{
			Type = "Room";

			SupplyHeight = 0.0;
			ReturnHeight = 0.0;

			BoundsMax.Y = 0.0;
		}

		public double SupplyHeight { get; set; }
		public double ReturnHeight { get; set; }


		public static void SetRoom(PelneRenForAutoCADRoom room)
		{
			m_Room = room;
		}

	}
}
