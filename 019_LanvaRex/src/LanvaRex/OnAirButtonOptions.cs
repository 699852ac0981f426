/*
 * Holds the settings for two on-air buttons, start and next: a color for each, also exposed as a
 * brush, nine boolean flags (F9 to F12, SF9 to SF12, double-click) and two GPI names. Flag and
 * name setters raise PropertyChanged. The color setters raise nothing; instead they repaint a
 * brush that never changes identity, so anything bound to the brush shows the new color. Clone
 * copies every value into a new instance with its own brushes. Save writes every value as an
 * attribute of a caller-supplied XML element, and Load reads them back in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml;

namespace LanvaRex
{
    /// <summary>
    /// Implements INotifyPropertyChanged for the flags and names, and ICloneable so a copy can be
    /// edited and then kept or discarded without touching the original.
    /// </summary>
    public class OnAirButtonOptions : INotifyPropertyChanged, ICloneable
    {
        private Color _btnStarttColor = Color.FromArgb(255, 255, 0, 0);
        /// <summary>
        /// Created once and never replaced, because the color setter writes into it. It only takes
        /// the field's color once BtnStartColor is assigned; the field initializer alone does not
        /// reach it.
        /// </summary>
        private SolidColorBrush _btnStartBrush = new SolidColorBrush();
        private Color _btnNextColor = Color.FromArgb(255, 255, 0, 0);
        private SolidColorBrush _btnNextBrush = new SolidColorBrush();
        private bool _bUseF9 = false;
        private bool _bUseF10 = false;
        private bool _bUseF11 = false;
        private bool _bUseF12 = false;
        private bool _bUseSF9 = false;
        private bool _bUseSF10 = false;
        private bool _bUseSF11 = false;
        private bool _bUseSF12 = false;
        private bool _bUseDblClick = false;

        private string _gpiStartName = string.Empty;
        private string _gpiNextName = string.Empty;

        /// <summary>
        /// Setting this updates the field and recolors the shared brush in place. No
        /// PropertyChanged is raised, so listeners must watch the brush rather than this property.
        /// </summary>
        public Color BtnStartColor 
        { 
            get
            {
                return _btnStarttColor;
            }
            set
            {
                _btnStarttColor = value;
                _btnStartBrush.Color = _btnStarttColor;
            }
        }

        /// <summary>
        /// Returns the same brush instance on every call, so holders of it see later color changes
        /// without fetching it again.
        /// </summary>
        public SolidColorBrush BtnStartBrush
        {
            get
            {
                return _btnStartBrush;
            }
        }

        public Color BtnNextColor
        {
            get
            {
                return _btnNextColor;
            }
            set
            {
                _btnNextColor = value;
                _btnNextBrush.Color = _btnNextColor;
            }
        }

        /// <summary>
        /// Same arrangement as BtnStartBrush: one instance that BtnNextColor's setter recolors.
        /// </summary>
        public SolidColorBrush BtnNextBrush
        {
            get
            {
                return _btnNextBrush;
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// The other flag and name setters below behave the same way.
        /// </summary>
        public bool UseF9
        {
            get
            {
                return _bUseF9;
            }
            set
            {
                _bUseF9 = value;
                this.OnPropertyChanged("UseF9");
            }
        }

        public bool UseF10
        {
            get
            {
                return _bUseF10;
            }
            set
            {
                _bUseF10 = value;
                this.OnPropertyChanged("UseF10");
            }
        }

        public bool UseF11
        {
            get
            {
                return _bUseF11;
            }
            set
            {
                _bUseF11 = value;
                this.OnPropertyChanged("UseF11");
            }
        }

        public bool UseF12
        {
            get
            {
                return _bUseF12;
            }
            set
            {
                _bUseF12 = value;
                this.OnPropertyChanged("UseF12");
            }
        }

        public bool UseSF9
        {
            get
            {
                return _bUseSF9;
            }
            set
            {
                _bUseSF9 = value;
                this.OnPropertyChanged("UseSF9");
            }
        }

        public bool UseSF10
        {
            get
            {
                return _bUseSF10;
            }
            set
            {
                _bUseSF10 = value;
                this.OnPropertyChanged("UseSF10");
            }
        }

        public bool UseSF11
        {
            get
            {
                return _bUseSF11;
            }
            set
            {
                _bUseSF11 = value;
                this.OnPropertyChanged("UseSF11");
            }
        }

        public bool UseSF12
        {
            get
            {
                return _bUseSF12;
            }
            set
            {
                _bUseSF12 = value;
                this.OnPropertyChanged("UseSF12");
            }
        }

        public bool UseDblClick
        {
            get
            {
                return _bUseDblClick;
            }
            set
            {
                _bUseDblClick = value;
                this.OnPropertyChanged("UseDblClick");
            }
        }

        public string GPIStartName
        {
            get
            {
                return _gpiStartName;
            }
            set
            {
                _gpiStartName = value;
                this.OnPropertyChanged("GPIStartName");
            }
        }

        public string GPINextName
        {
            get
            {
                return _gpiNextName;
            }
            set
            {
                _gpiNextName = value;
                this.OnPropertyChanged("GPINextName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached; with none,
        /// assignments just store the value.
        /// </summary>
        private void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region ICloneable Members

        /// <summary>
        /// The object initializer goes through the public setters. The new instance's brushes
        /// therefore receive the copied colors, but they are separate brush objects from this
        /// one's. Event handlers are not copied, and the clone has none attached while its setters
        /// run, so no notifications are raised.
        /// </summary>
        public object Clone()
        {
            return new OnAirButtonOptions
            {
                BtnStartColor = this.BtnStartColor,
                BtnNextColor = this.BtnNextColor,
                UseF9 = this.UseF9,
                UseF10 = this.UseF10,
                UseF11 = this.UseF11,
                UseF12 = this.UseF12,
                UseSF9 = this.UseSF9,
                UseSF10 = this.UseSF10,
                UseSF11 = this.UseSF11,
                UseSF12 = this.UseSF12,
                UseDblClick = this.UseDblClick,
                GPIStartName = this.GPIStartName,
                GPINextName = this.GPINextName
            };
        }

        #endregion

        #region External data

        /// <summary>
        /// Attribute names shared by Save and Load. Renaming one breaks reading of XML that was
        /// written under the old name.
        /// </summary>
        private static string s_xmlFieldStart = "BtnStartColor";
        private static string s_xmlFieldNext = "BtnNextColor";
        private static string s_xmlFieldF9 = "BtnUseF9";
        private static string s_xmlFieldF10 = "BtnUseF10";
        private static string s_xmlFieldF11 = "BtnUseF11";
        private static string s_xmlFieldF12 = "BtnUseF12";
        private static string s_xmlFieldSF9 = "BtnUseSF9";
        private static string s_xmlFieldSF10 = "BtnUseSF10";
        private static string s_xmlFieldSF11 = "BtnUseSF11";
        private static string s_xmlFieldSF12 = "BtnUseSF12";
        private static string s_xmlFieldUseDblClick = "UseDblClick";

        private static string s_xmlFieldGPIStart = "GPIStartName";
        private static string s_xmlFieldGPINext = "GPINextName";

        #endregion

        #region External data methods

        /// <summary>
        /// Does nothing when element is null. Colors are written in hex ARGB form (the default red
        /// becomes "#FFFF0000"), which ColorConverter in Load can parse again. Flags are written as
        /// "True" or "False", which bool.TryParse accepts.
        /// </summary>
        public void Save(XmlElement element)
        {
            if (element != null)
            {
                element.SetAttribute(s_xmlFieldStart, this.BtnStartColor.ToString());
                element.SetAttribute(s_xmlFieldNext, this.BtnNextColor.ToString());
                element.SetAttribute(s_xmlFieldF9, this.UseF9.ToString());
                element.SetAttribute(s_xmlFieldF10, this.UseF10.ToString());
                element.SetAttribute(s_xmlFieldF11, this.UseF11.ToString());
                element.SetAttribute(s_xmlFieldF12, this.UseF12.ToString());
                element.SetAttribute(s_xmlFieldSF9, this.UseSF9.ToString());
                element.SetAttribute(s_xmlFieldSF10, this.UseSF10.ToString());
                element.SetAttribute(s_xmlFieldSF11, this.UseSF11.ToString());
                element.SetAttribute(s_xmlFieldSF12, this.UseSF12.ToString());
                element.SetAttribute(s_xmlFieldUseDblClick, this.UseDblClick.ToString());

                // Names are written verbatim, with no conversion.
                element.SetAttribute(s_xmlFieldGPIStart, this.GPIStartName);
                element.SetAttribute(s_xmlFieldGPINext, this.GPINextName);
            }
        }

        /// <summary>
        /// A missing attribute makes GetAttribute return an empty string. Names are read first,
        /// then colors, then flags. If a color conversion throws, the empty catch swallows it:
        /// names already read stay applied, and every flag after that point keeps its previous
        /// value.
        /// </summary>
        public void Load(XmlElement element)
        {
            if (element != null)
            {
                try
                {
                    this.GPIStartName = element.GetAttribute(s_xmlFieldGPIStart).ToString();
                    this.GPINextName = element.GetAttribute(s_xmlFieldGPINext).ToString();
                    // Runs through the BtnStartColor setter, so the shared brush is recolored as
                    // part of loading.
                    this.BtnStartColor = (Color)ColorConverter.ConvertFromString(element.GetAttribute(s_xmlFieldStart).ToString());
                    this.BtnNextColor = (Color)ColorConverter.ConvertFromString(element.GetAttribute(s_xmlFieldNext).ToString());

                    // Each TryParse overwrites this variable, so no flag's result carries over to
                    // the next.
                    bool enabled = false;

                    // TryParse sets enabled to false when it fails, so an absent or unparsable flag
                    // turns the setting off rather than keeping its current value.
                    bool.TryParse(element.GetAttribute(s_xmlFieldF9).ToString(), out enabled);
                    this.UseF9 = enabled;

                    bool.TryParse(element.GetAttribute(s_xmlFieldF10).ToString(), out enabled);
                    this.UseF10 = enabled;

                    bool.TryParse(element.GetAttribute(s_xmlFieldF11).ToString(), out enabled);
                    this.UseF11 = enabled;

                    bool.TryParse(element.GetAttribute(s_xmlFieldF12).ToString(), out enabled);
                    this.UseF12 = enabled;

                    bool.TryParse(element.GetAttribute(s_xmlFieldSF9).ToString(), out enabled);
                    this.UseSF9 = enabled;

                    bool.TryParse(element.GetAttribute(s_xmlFieldSF10).ToString(), out enabled);
                    this.UseSF10 = enabled;

                    bool.TryParse(element.GetAttribute(s_xmlFieldSF11).ToString(), out enabled);
                    this.UseSF11 = enabled;

                    bool.TryParse(element.GetAttribute(s_xmlFieldSF12).ToString(), out enabled);
                    this.UseSF12 = enabled;

                    // Read last, so an exception anywhere earlier in the block leaves this flag
                    // unchanged.
                    bool.TryParse(element.GetAttribute(s_xmlFieldUseDblClick).ToString(), out enabled);
                    this.UseDblClick = enabled;
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
