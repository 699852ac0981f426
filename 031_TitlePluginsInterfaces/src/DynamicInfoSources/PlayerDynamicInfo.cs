/*
 * Info item tied to a team id and a player id. The AcceptVisitor override is needed so that this
 * is statically typed as PlayerDynamicInfo and binds to its own Visit overload, not the base one.
 */
namespace TitlePluginsInterfaces.DynamicInfoSources
{
    public class PlayerDynamicInfo : DynamicInfo
    {
        public string TeamId { get; set; }
        public string PlayerId { get; set; }

        public PlayerDynamicInfo(string teamId, string playerId, string name, string value) : base(name, value)
        {
            TeamId = teamId;
            PlayerId = playerId;
        }

        public override void AcceptVisitor(IDynamicInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
