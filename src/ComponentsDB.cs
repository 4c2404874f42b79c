/*
 * Enumerations for component kinds, stages and selection modes; Stage has no Rack or Component
 * member but adds Export and Welcome.
 */
namespace AutoCADPelneren
{
    public enum ComponentTypes
    {
        Room,
        RackRow,
        Rack,
        CRAC,
        PDU,
        TileRow,
        Block,
        Baffle,
        Component
    }
    public enum Stage
    {
        Room,
        RackRow,
        CRAC,
        PDU,
        TileRow,
        Block,
        Baffle,
        Export,
        Welcome
    }
    public enum ChoseSelectionMode
    {
        Selection,
        Drawing,
        None
    }
}
