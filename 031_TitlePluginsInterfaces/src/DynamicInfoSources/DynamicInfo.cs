/*
 * A named string value with a visitor hook. AcceptVisitor calls the Visit overload that matches
 * the runtime type, because each subclass overrides it.
 */
namespace TitlePluginsInterfaces.DynamicInfoSources
{
    public class DynamicInfo
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public DynamicInfo(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public virtual void AcceptVisitor(IDynamicInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
