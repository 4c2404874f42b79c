/*
 * A communication object that carries a single string in Value.
 */
namespace AutoCADPelneren.Comms
{
	public class PelneRenForAutoCADStringComm : PelneRenForAutoCADComm
	{
		public PelneRenForAutoCADStringComm()
		{
			
		}

		public string Value { get; set; }
	}
}
