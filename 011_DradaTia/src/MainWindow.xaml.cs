namespace DradaTia
{
	using System;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Net.NetworkInformation;
	using System.Net.Configuration;
	using System.IO;
	using System.Security.Principal;
	using System.ServiceModel;
	using SLGraphClient;
	using Microsoft.Win32;
	
	/// <summary>
	/// Interaction logic for AboutWindow.xaml
	/// </summary>
	public partial class AboutWindow : Window
	{
		/// <summary>
		/// Builds the about box from assembly attributes; the title and version lines use format
		/// strings from StringResources.
		/// </summary>
		public AboutWindow()
		{
			InitializeComponent();

			Title = string.Format(StringResources.About, AssemblyTitle);

			_versionTextBlock.Text = string.Format(StringResources.Version, AssemblyTitle, AssemblyVersion);

			_copyrightTextBlock.Text = AssemblyCopyright;
		}

		/// <summary>
		/// ShowDialog returns true for the caller.
		/// </summary>
		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;

			Close();
		}

		public string AssemblyTitle
		{
			get
			{
				// Get all Title attributes on this assembly
				object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);

				// If there is at least one Title attribute
				if (attributes.Length > 0)
				{
					// Select the first one
					System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)attributes[0];

					// If it is not an empty string, return it
					if (titleAttribute.Title != "")
						return titleAttribute.Title;
				}

				// If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
				return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
			}
		}
		public string AssemblyVersion
		{
			get
			{
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}
		/// <summary>
		/// An empty string rather than null when the attribute is absent, so it can be formatted
		/// directly. Only the first attribute is read.
		/// </summary>
		public string AssemblyDescription
		{
			get
			{
				// Get all Description attributes on this assembly
				object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);

				// If there aren't any Description attributes, return an empty string
				if (attributes.Length == 0)
					return "";
				return ((System.Reflection.AssemblyDescriptionAttribute)attributes[0]).Description;
			}
		}
		/// <summary>
		/// Only the first Product attribute is read.
		/// </summary>
		public string AssemblyProduct
		{
			get
			{
				// Get all Product attributes on this assembly
				object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);

				// If there aren't any Product attributes, return an empty string
				if (attributes.Length == 0)
					return "";

				// If there is a Product attribute, return its value
				return ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
			}
		}
		public string AssemblyCopyright
		{
			get
			{
				// Get all Copyright attributes on this assembly
				object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);

				// If there aren't any Copyright attributes, return an empty string
				if (attributes.Length == 0)
					return "";
				return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
			}
		}
		/// <summary>
		/// Only the first Company attribute is read.
		/// </summary>
		public string AssemblyCompany
		{
			get
			{
				// Get all Company attributes on this assembly
				object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);

				// If there aren't any Company attributes, return an empty string
				if (attributes.Length == 0)
					return "";
				return ((System.Reflection.AssemblyCompanyAttribute)attributes[0]).Company;
			}
		}

		/// <summary>
		/// Pulls the window back if its left or top edge is off screen. Only negative coordinates
		/// are corrected; a window past the right or bottom edge stays where it is.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (Left < 0)
				Left = 0;
			if (Top < 0)
				Top = 0;
		}
	}
}
