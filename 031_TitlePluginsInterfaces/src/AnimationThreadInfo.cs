/*
 * Pairs a title plugin with a thread number for an animation thread. Both values are plain
 * settable properties, the parameterless constructor leaves them null and zero, and nothing here
 * checks them.
 */
namespace TitlePluginsInterfaces
{
    public class AnimationThreadInfo
    {
        #region Private members
        private TitlePluginBase m_titlePluginRegion;
        private int m_threadNum;
        #endregion
        #region Public members

        /// <summary>
        /// Gets, sets parent TitlePluginRegion
        /// </summary>
        public TitlePluginBase TitlePluginRegion
        {
            get { return m_titlePluginRegion; }
            set { m_titlePluginRegion = value; }
        }

        /// <summary>
        /// Gets, sets thread number 
        /// </summary>
        public int ThreadNum
        {
            get { return m_threadNum; }
            set { m_threadNum = value; }
        }

        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public AnimationThreadInfo()
        {
        }

        #endregion
    }
}
