/*
 * A tile row component that defaults to one tile, a PercentOpenArea of 1.0 and zero height in
 * BoundsMax.Y.
 */
using System;

namespace AutoCADPelneren.Comms
{
	public class PelneRenForAutoCADTileRow : PelneRenForAutoCADComponent
	{
		public PelneRenForAutoCADTileRow() : base("TileRow")
		{
			Type = "TileRow";
			TileCount = 1;
			PercentOpenArea = 1.0;
			BoundsMax.Y = 0.0;
		}

		public int TileCount { get; set; }
		public double PercentOpenArea { get; set; }
	}
}
