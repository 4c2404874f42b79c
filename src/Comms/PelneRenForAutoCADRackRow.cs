/*
 * Models a rack row that holds its own rack list plus a row-level heat load, flow direction and
 * height in BoundsMax.Y; the sized constructor passes these defaults to each rack it creates.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AutoCADPelneren.Comms
{
    /// <summary>
    /// Class for storing the data about rack row.
    /// </summary>
    public class PelneRenForAutoCADRackRow : PelneRenForAutoCADComponent
    {
        /// <summary>
        /// Every constructor sets this to a non-null list; RackCount reads its Count, so assigning
        /// null makes RackCount throw.
        /// </summary>
        public List<PelneRenForAutoCADRack> Racks { get; set; }

        public int RackCount
        {
            get
            {
                return Racks.Count;
            }
        }

        public override long EntityID
        {
            get
            {
                return m_EntityID;
            }

            set
            {
                m_EntityID = value;
            }
        }

		/// <summary>
		/// C# picks this overload for a call with no arguments because it prefers the overload
		/// without omitted optional parameters, so new PelneRenForAutoCADRackRow() starts with zero
		/// racks rather than the sized constructor's default of one.
		/// </summary>
		public PelneRenForAutoCADRackRow() : base("RackRow")
        {
            Type = "RackRow";

            HeatLoad = 1.0;
            FlowDirection = FlowDirectionType.Negative_X;
            
            BoundsMax.Y = 1.0;

            Racks = new List<PelneRenForAutoCADRack>();

        }

        /// <summary>
        /// copy must hold at least one rack, because Racks[0] throws on an empty list; the new row
        /// gets a single copy of that rack and takes its EntityID.
        /// </summary>
        public PelneRenForAutoCADRackRow(PelneRenForAutoCADRackRow copy) : base("RackRow")
        {
            Type = "RackRow";

            HeatLoad = copy.HeatLoad;
            FlowDirection = copy.FlowDirection;

            BoundsMax.Y = copy.BoundsMax.Y;

            Racks = new List<PelneRenForAutoCADRack>();

            PelneRenForAutoCADRack newRack = new PelneRenForAutoCADRack(copy.Racks[0]);
            Racks.Add(newRack);

            EntityID = newRack.EntityID;
        }

        public PelneRenForAutoCADRackRow(int rackCount = 1, int defaultHeight = 1, double defaultHeatLoad = 1.0, FlowDirectionType defaultFlowDirectionType = FlowDirectionType.Negative_X) : base("RackRow")
        {
            Type = "RackRow";

            HeatLoad = defaultHeatLoad;
            FlowDirection = defaultFlowDirectionType;

            BoundsMax.Y = defaultHeight;

            Racks = new List<PelneRenForAutoCADRack>();

			// A rackCount of zero or less leaves the list empty.
			if ( rackCount > 0 ) {
                for ( int i = 0; i < rackCount; i++ ) {
                    PelneRenForAutoCADRack rack = new PelneRenForAutoCADRack(defaultHeatLoad, defaultHeight, defaultFlowDirectionType);
                    Racks.Add(rack);
                }
            }

		}
		/// <summary>
		/// Matches by EntityID rather than by reference, removes only the first match and returns
		/// false when there is none; rack must not be null.
		/// </summary>
		public bool RemoveRack(PelneRenForAutoCADRack rack) {
			PelneRenForAutoCADRack rackToRemove = null;

			foreach(PelneRenForAutoCADRack existingRack in Racks) {
				if (existingRack.EntityID == rack.EntityID ) {
					rackToRemove = existingRack;
					break;
				}
			}

			if ( rackToRemove == null ) {
				return false;
			}
            else { 
				Racks.Remove(rackToRemove);
				return true;
			}
		}

		public double HeatLoad { get; set; }
        public FlowDirectionType FlowDirection { get; set; }


        public bool IsContainerComponent()
        {
            return true;
        }


    }
}
