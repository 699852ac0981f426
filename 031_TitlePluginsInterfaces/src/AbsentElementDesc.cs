/*
 * Holds one result of checking a XAML template: the element's text, whether it was found, and
 * whether it is critical. Consumers such as `CellWindowBase.CheckXamlInternal` fill a list of
 * these. `AbsentElementControl` then displays that list.
 */
namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Describes an element checked in a XAML template
    /// </summary>
    public class AbsentElementDesc
    {
        #region Private members
        private string _text;
        private bool _bPresent;
        private bool _bCritical;
        #endregion
        #region Public members
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public bool Present
        {
            get { return _bPresent; }
            set { _bPresent = value; }
        }
        public bool Critical
        {
            get { return _bCritical; }
            set { _bCritical = value; }
        }
        #endregion
        #region Constructors
        public AbsentElementDesc(string text, bool bPresent, bool bCritical)
        {
            _text = text;
            _bPresent = bPresent;
            _bCritical = bCritical;
        }
        /// <summary>
        /// The two-argument form sets Critical to false, so only callers that pass the third
        /// argument can mark an element critical.
        /// </summary>
        public AbsentElementDesc(string text, bool bPresent) : this(text, bPresent, false)
        {
        }
        #endregion
    }
}
