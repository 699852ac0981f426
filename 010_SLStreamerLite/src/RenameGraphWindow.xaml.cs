/*
 * Modal dialog that edits a graph name, prefilled from the constructor argument. On OK the text
 * must be non-blank and free of path-invalid and separator characters. Only then is the trimmed
 * value stored for GraphName and the dialog closed with DialogResult true.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using DradaTia;

namespace SLStreamerLite
{
	/// <summary>
	/// Interaction logic for RenameGraphWindow.xaml
	/// </summary>
	public partial class RenameGraphWindow : Window
	{
		private String name;


		public RenameGraphWindow( String name )
		{
			this.InitializeComponent();
			nameTextBox.Text = name;
		}

		/// <summary>
		/// Null unless okButton_Click accepted the text, since the constructor fills only the text
		/// box and not the field.
		/// </summary>
		public String GraphName
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Reports the offending character to the user and puts focus back in the text box, so the
		/// caller only has to stop at the first true result.
		/// </summary>
		private bool ContainsInvalidSymbol( char ch )
		{
			if( nameTextBox.Text.Contains( ch ) )
			{
				MessageBox.Show( String.Format( StringResources.Err_InvalidChar, ch.ToString() )
							   , StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error );
				nameTextBox.Focus();
				return true;
			}
			return false;
		}

		private void okButton_Click( object sender, RoutedEventArgs e )
		{
			if( String.IsNullOrWhiteSpace( nameTextBox.Text ) )
			{
				MessageBox.Show( this, StringResources.EmptyGraphNameError, StringResources.ErrorCap
							   , MessageBoxButton.OK, MessageBoxImage.Warning );
				nameTextBox.Focus();
				return;
			}

			foreach( char ch in Path.GetInvalidPathChars() )
			{
				if( ContainsInvalidSymbol( ch ) )
				{
					nameTextBox.Focus();
					return;
				}
			}
			if( ContainsInvalidSymbol( Path.DirectorySeparatorChar ) )
			{
				nameTextBox.Focus();
				return;
			}
			if( ContainsInvalidSymbol( Path.AltDirectorySeparatorChar ) )
			{
				nameTextBox.Focus();
				return;
			}
			if( ContainsInvalidSymbol( Path.PathSeparator ) )
			{
				nameTextBox.Focus();
				return;
			}
			if( ContainsInvalidSymbol( Path.VolumeSeparatorChar ) )
			{
				nameTextBox.Focus();
				return;
			}

			// The checks run on the untrimmed text, but the stored name is trimmed: "  Demo 1 "
			// becomes "Demo 1".
			name = nameTextBox.Text.Trim();
			DialogResult = true;
			Close();
		}

		/// <summary>
		/// Pulls a window placed off the top-left edge back on screen, for example Left -40 becomes
		/// 0.
		/// </summary>
		private void Window_Loaded( object sender, RoutedEventArgs e )
		{
			if( Left < 0 )
				Left = 0;
			if( Top < 0 )
				Top = 0;

			nameTextBox.Focus();
		}
	}
}
