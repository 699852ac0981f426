/*
 * Visitor with one overload for each info type, reached through double dispatch in
 * DynamicInfo.AcceptVisitor.
 */
namespace TitlePluginsInterfaces.DynamicInfoSources
{
    public interface IDynamicInfoVisitor
    {
        void Visit(DynamicInfo info);
        void Visit(TeamDynamicInfo info);
        void Visit(PlayerDynamicInfo info);
    }
}
