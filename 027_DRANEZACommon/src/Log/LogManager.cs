/*
 * Exposes one Logger, created when the type is initialised and shared by every caller.
 */
namespace DRANEZA.Common.Log
{
    public static class LogManager
    {
        static Logger _logger = new Logger();

        public static Logger Logger
        {
            get { return _logger; }
        }
    }
}
