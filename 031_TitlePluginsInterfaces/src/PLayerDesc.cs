/*
 * Player number and team id, matched as strings when filtering selected players.
 */
namespace TitlePluginsInterfaces
{
    public class PlayerDesc
    {
        public int PlayerNumber { get; set; }
        public int TeamId { get; set; }
    }
}
