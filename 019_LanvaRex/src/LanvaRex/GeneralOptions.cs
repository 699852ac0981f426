/*
 * Holds three button brushes. Clone gives an independent copy, so an options dialog can edit the
 * copy without touching the original. Save writes each colour as a string attribute, and Load
 * parses it back with ColorConverter.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace LanvaRex
{
    /// <summary>
    /// Colours shared by all buttons: normal, inactive window, and a button whose OnAirs report
    /// errors. Kept in the GeneralOptions element of the configuration file.
    /// </summary>
    public class GeneralOptions : ICloneable
    {
        /// <summary>
        /// Attribute names used by both Load and Save.
        /// </summary>
        private static string XmlDefault = "BtnDefaultColor";
        private static string XmlDeactive = "BtnDeactiveColor";
        private static string XmlError = "BtnErrorColor";

        public SolidColorBrush BtnDefaultBrush { get; set; } = new SolidColorBrush(SystemColors.ControlColor);
        public SolidColorBrush BtnDeactiveBrush { get; set; } = new SolidColorBrush(Colors.DarkGray);
        public SolidColorBrush BtnErrorBrush { get; set; } = new SolidColorBrush(Colors.Red);

        public object Clone()
        {
            GeneralOptions options = new GeneralOptions();
            // New brushes with the same colours, so the clone shares no brush objects with the
            // original.
            options.BtnDefaultBrush = new SolidColorBrush(BtnDefaultBrush.Color);
            options.BtnDeactiveBrush = new SolidColorBrush(BtnDeactiveBrush.Color);
            options.BtnErrorBrush = new SolidColorBrush(BtnErrorBrush.Color);
            return options;
        }

        /// <summary>
        /// A missing element or attribute keeps the current colour.
        /// </summary>
        public void Load(XmlElement element)
        {
            // A null element leaves every brush as it is.
            if (element == null)
                return;
            BtnDefaultBrush = LoadBrush(element, XmlDefault, BtnDefaultBrush);
            BtnDeactiveBrush = LoadBrush(element, XmlDeactive, BtnDeactiveBrush);
            BtnErrorBrush = LoadBrush(element, XmlError, BtnErrorBrush);
        }

        public void Save(XmlElement element)
        {
            if (element == null)
                return;
            // Color.ToString gives "#AARRGGBB", so Colors.Red is saved as "#FFFF0000", which
            // ColorConverter reads back.
            element.SetAttribute(XmlDefault, BtnDefaultBrush.Color.ToString());
            element.SetAttribute(XmlDeactive, BtnDeactiveBrush.Color.ToString());
            element.SetAttribute(XmlError, BtnErrorBrush.Color.ToString());
        }

        private static SolidColorBrush LoadBrush(XmlElement element, string name, SolidColorBrush current)
        {
            string value = element.GetAttribute(name);
            // GetAttribute returns an empty string for a missing attribute, so the current brush
            // is kept.
            if (string.IsNullOrEmpty(value))
                return current;
            // A malformed value makes ConvertFromString throw; brushes assigned earlier in Load
            // keep their new colours.
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
        }
    }
}
