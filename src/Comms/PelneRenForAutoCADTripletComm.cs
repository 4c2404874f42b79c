/*
 * Holds three mutable double components, X, Y and Z, set either explicitly or to a default.
 */
using System;

namespace AutoCADPelneren.Comms
{
    public class PelneRenForAutoCADTripletComm
    {
        public Double X { get; set; }
        public Double Y { get; set; }
        public Double Z { get; set; }


        /// <summary>
        /// Without arguments each component starts at 10, not at the double default of 0.
        /// </summary>
        public PelneRenForAutoCADTripletComm()
        {
            X = 10;
            Y = 10;
            Z = 10;
        }

        public PelneRenForAutoCADTripletComm(Double x, Double y, Double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
