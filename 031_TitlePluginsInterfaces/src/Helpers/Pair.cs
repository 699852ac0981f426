/*
 * Mutable holder for two values; LogWriter uses it to pair a timestamp with a message.
 */
namespace TitlePluginsInterfaces.Helpers
{
    public class Pair<T1, T2>
    {
        public T1 First { get; set; }
        public T2 Second { get; set; }
    }
}
