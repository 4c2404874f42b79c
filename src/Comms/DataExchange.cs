/*
 * Enumerations of the four axis-aligned flow directions and three flow kinds.
 */
namespace AutoCADPelneren.Comms
{
	public enum FlowDirectionType
	{
		Positive_X,
		Negative_X,
		Positive_Y,
		Negative_Y
	}

	public enum FlowType
	{
		FrontFlow,
		UpFlow,
		DownFlow
	}
}
