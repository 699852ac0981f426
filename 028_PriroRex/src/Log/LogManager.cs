
/*
 * Holds the single shared Logger, created when the class is first used.
 */
namespace PriroRex.Log
{
    public static class LogManager
    {
        private static Logger _logger = new Logger();
        public static Logger Logger
        {
            get
            {
                return _logger;
            }
        }
    }
}
