/*
 * Defines the contract for a selectable graph item that has one input connector and one output
 * connector and can remove itself, plus enums for connector side and graph role.
 */
namespace DradaTia
{
    public interface IGraphItem
    {
        bool IsSelected { get; set; }
        Connector InputConnector { get; }
        Connector OutputConnector { get; }
        void DeleteFromGraph();
    }

    public enum ConnectorOrientation
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }

    public enum GraphRole
    {
        None,
        Slave,
        Master
    }
}
