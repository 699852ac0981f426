using System;
using System.Xml;


namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Class implements value of id of gpi event
    /// </summary>
    public class GPIEventID : ICloneable
    {
        #region Private data
        private static readonly string s_xmlFieldGPIEventName = "GPIEventName";
        private string m_name;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the name of gpi event
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public GPIEventID()
        {            
        }
        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="name">The name of gpi event</param>
        public GPIEventID(string name)
        {
            m_name = name;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Checks if object are equal
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>true if equal</returns>
        public override bool Equals(object obj)
        {
            // Equality is by Name only, including the case where both names are null.
            GPIEventID gpi = obj as GPIEventID;

            if ((object)gpi == null)
                return false;

            if ((object)this == (object)gpi)
                return true;

            // compare fields data
            //
            if (m_name == gpi.m_name)
                return true;
            return false;
        }
        /// <summary>
        /// Overridden GetHashCode
        /// </summary>
        /// <returns>Hash code of the name</returns>
        public override int GetHashCode()
        {
            // Goes through ToString, so a GPIEventID with a null Name throws
            // NullReferenceException here and cannot be used as a dictionary key.
            return ToString().GetHashCode();
        }
        /// <summary>
        /// Converts the value of the current object to its equivalent string representation
        /// </summary>
        public override string ToString()
        {
            return m_name;
        }
        /// <summary>
        /// Compares to GPIEventID objects
        /// </summary>
        public static bool operator ==(GPIEventID gpi1, GPIEventID gpi2)
        {
            // Covers two nulls and the same instance. After that, a null left side is false and
            // Equals handles a null right side.
            if ((object)gpi1 == (object)gpi2)
                return true;
            if ((object)gpi1 == null)
                return false;
            return gpi1.Equals(gpi2);
        }
        /// <summary>
        /// Compares to GPIEventID objects
        /// </summary>
        public static bool operator !=(GPIEventID gpi1, GPIEventID gpi2)
        {
            return !(gpi1 == gpi2);
        }
        /// <summary>
        /// Saves the gpi event to xml element
        /// </summary>
        /// <param name="element">Element to save to</param>
        public void Save(XmlElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetAttribute(s_xmlFieldGPIEventName, m_name);
        }
        /// <summary>
        /// Loads the gpi event from xml element
        /// </summary>
        /// <param name="element">Element to load from</param>
        public void Load(XmlElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            // A missing attribute gives an empty string, not null, so a saved null name does not
            // round-trip as null.
            m_name = element.GetAttribute(s_xmlFieldGPIEventName);
        }
        /// <summary>
        /// Creates a deep copy of the current GPIEventID object
        /// </summary>
        /// <returns>Deep copy of the GPIEventID object</returns>
        public object Clone()
        {
            return new GPIEventID(m_name);
        }
        #endregion
    }
}
