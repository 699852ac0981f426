/*
 * Info item tied to a team id. Overriding AcceptVisitor makes the call bind to the TeamDynamicInfo
 * overload of Visit.
 */
namespace TitlePluginsInterfaces.DynamicInfoSources
{
    public class TeamDynamicInfo : DynamicInfo
    {
        public string TeamId { get; set; }

        public TeamDynamicInfo(string teamId, string name, string value) : base(name, value)
        {
            TeamId = teamId;
        }

        public override void AcceptVisitor(IDynamicInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
