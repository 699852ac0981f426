/*
 * Lets callers ask whether a named image, image brush, text block or colour exists.
 */
namespace TitlePluginsInterfaces
{
    public interface IUIElementsContainer
    {
        bool ContainsImage(string name);
        bool ContainsImageBrush(string name);
        bool ContainsTextBlock(string name);
        bool ContainsColor(string name);
    }
}
