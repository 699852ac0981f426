/*
 * Shows a device configuration as a DradaTia ObjectClass in a property grid. The form holds two
 * strings: Configuration, the accepted value, and the fixed default. showSettings rebuilds the
 * grid object from one of them whenever the text or the read-only state changes. btnOk_Click
 * copies the grid's XML back into Configuration.
 */
namespace TelvaVo
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Edits a device configuration (its Settings XML) in a property grid, with the grid model of
    /// DradaTia's PropertiesWindow (011). Configuration holds the edited XML after OK; Default
    /// puts back the device's own configuration.
    /// </summary>
    public class WMEWriterPropertyForm : Form
    {
        /// <summary>
        /// Never changed after construction, so Default can restore it any number of times.
        /// </summary>
        private readonly string m_defaultConfiguration;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        /// <summary>
        /// Replaced by every showSettings call, so btnOk_Click always reads the object the grid
        /// currently shows.
        /// </summary>
        private DradaTia.PropertyGrid.ObjectClass m_settings;
        private Button btnDefault;
        private bool m_readOnly;

        public string Configuration { get; private set; }

        public bool ReadOnly
        {
            get { return m_readOnly; }
            // Rebuilds from Configuration, not from the grid, so edits made before toggling
            // ReadOnly are dropped.
            set { m_readOnly = value; showSettings(Configuration); }
        }

        public WMEWriterPropertyForm(string configuration, string defaultConfiguration, string title)
        {
            Configuration = configuration;
            m_defaultConfiguration = defaultConfiguration;
            Text = title;
            propertyGrid = new System.Windows.Forms.PropertyGrid() { Width = 360, Height = 320, PropertySort = PropertySort.Categorized, ToolbarVisible = false };
            btnDefault = new Button() { Text = "Default", AutoSize = true };
            // Only the grid changes here; Configuration takes the default only if OK follows.
            btnDefault.Click += (s, e) => showSettings(m_defaultConfiguration);
            DialogLayout.Build(this, new Control[] { propertyGrid, btnDefault }, btnOk_Click);
            showSettings(configuration);
        }

        private void showSettings(string configuration)
        {
            // A fresh object each time, built with the current read-only flag.
            m_settings = new DradaTia.PropertyGrid.ObjectClass(configuration, "Settings", m_readOnly);
            propertyGrid.SelectedObject = m_settings;
            // Default is disabled while read-only, because OK would not store its result anyway.
            btnDefault.Enabled = !m_readOnly;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // When read-only, Configuration stays exactly as it was passed to the constructor.
            if (!m_readOnly)
                Configuration = m_settings.GetXml();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
