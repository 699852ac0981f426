/*
 * Reads a licence name from a configuration XML node, looks up the engine licence with exactly
 * that name through a licence manager COM object, and tries to attach it to the given graph. The
 * result of that attempt is kept as one of three states, and Save later writes the name and state
 * back as a Licence element. Each COM reference taken during the lookup is released in a finally
 * block, so it is freed even when a call throws.
 */
using SLGraphInstanceLib;
using SLGraphServiceLib;
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace SLGraphWrapper
{
    class Licence
    {
        /// <summary>
        /// NonExistent is the starting state and stays in place when no engine licence has a
        /// matching name.
        /// </summary>
        public enum LicenceState
        {
            NonExistent,
            LockedByOther,
            LockedByCurrent
        };

        private Guid id;
        private string name;
        private LicenceState state;
        /// <summary>
        /// Guards Save; Create sets the state before the instance is returned, so it takes no lock.
        /// </summary>
        private object configurationLock;

        private Licence(string name)
        {
            this.id = Guid.NewGuid();
            this.name = name;
            this.state = LicenceState.NonExistent;
            this.configurationLock = new object();
        }

        /// <summary>
        /// Returns null only when the node has no Name attribute; otherwise it returns a licence in
        /// some state. Names are compared with case-sensitive string equality, and only the first
        /// match is tried because of the break.
        /// </summary>
        public static Licence Create(ISLGraph slGraph, XmlNode xmlLicence)
        {
            XmlAttribute attrName = XmlHelper.GetAttributeByName(xmlLicence, "Name");
            if (attrName == null)
            {
                return null;
            }

            Licence licence = new Licence(attrName.Value);
            ISLLicenceMgr licenceMgr = new SLLicenceMgr();
            try
            {
                int LicenceCount = licenceMgr.GetCountLicence();
                for (int i = 0; i < LicenceCount; i++)
                {
                    ISLLicence licence1 = licenceMgr.GetLicenceByIndex(i);
                    try
                    {
                        if (licence1.GetLicenceName() == licence.name)
                        {
                            try
                            {
                                // Any exception from AddLicence is swallowed and recorded as
                                // LockedByOther, so the cause of the failure is not kept.
                                slGraph.AddLicence(licence1);
                                licence.state = LicenceState.LockedByCurrent;
                            }
                            catch
                            {
                                licence.state = LicenceState.LockedByOther;
                            }
                            break;
                        }
                    }
                    finally
                    {
                        // Runs for every enumerated licence, matched or not, and also when the
                        // break leaves the loop.
                        if (Marshal.IsComObject(licence1)) Marshal.ReleaseComObject(licence1);
                    }
                }
            }
            finally
            {
                if (Marshal.IsComObject(licenceMgr)) Marshal.ReleaseComObject(licenceMgr);
            }
            return licence;
        }
        
        public Guid Id
        {
            get
            {
                return id;
            }
        }

        internal LicenceState State
        {
            get
            {
                return this.state;
            }
        }

        /// <summary>
        /// Appends a new Licence element on each call, so two calls give two elements. The state
        /// enum maps one to one onto the State attribute text.
        /// </summary>
        internal void Save(XmlDocument xmlDoc, XmlNode xmlLicences, bool saveState)
        {
            lock (configurationLock)
            {
                XmlNode xmlInput = xmlLicences.AppendChild(xmlDoc.CreateElement("Licence"));
                XmlHelper.AppendAttribute(xmlInput, "Name", name);
                if (this.state == LicenceState.LockedByCurrent)
                {
                    XmlHelper.AppendAttribute(xmlInput, "State", "LockedByCurrent");
                }
                else if (this.state == LicenceState.LockedByOther)
                {
                    XmlHelper.AppendAttribute(xmlInput, "State", "LockedByOther");
                }
                else
                {
                    XmlHelper.AppendAttribute(xmlInput, "State", "NonExistent");
                }
            }            
        }
    }
}
