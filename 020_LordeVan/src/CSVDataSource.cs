/*
 * Loads a delimited text file into the base class's Columns and Rows, writes them back, and stores
 * its own settings as XML attributes. Each constructor first sets the code page, the field
 * separator and the text separator, then calls UpdateData, because parsing depends on all three.
 * UpdateData reads the first line as headers, and ParseRow splits each later line. Export and
 * QuoteField write the file back in a form that ParseRow and TrimQuotes read the same way.
 * SaveData asks the user whether to write the file, and only when IsModified is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace LordeVan
{
   ///////////////////////////////////////////////////////////////////////////
   // Implements the class of the CSV data source type

   class CSVDataSource : DataSource
   {
      ///////////////////////////////////////////////////////////////////////////
      // Constructor to use when cloning an existing object

      internal CSVDataSource( CSVDataSource dataSource )
         : base( dataSource )
      {
         // The separators are copied before loading because UpdateData parses with them; the rows
         // are then reloaded from the file at the shared path.
         CodePage = dataSource.CodePage;
         Separator = dataSource.Separator;
         TextSeparator = dataSource.TextSeparator;

         // Loading counts as no user change, so the flag is cleared after it.
         UpdateData( 0 );
         IsModified = false;
      }

      ///////////////////////////////////////////////////////////////////////////
      // Constructor to use when creating a new instance from a file

      internal CSVDataSource( string name, string path, int codePage, char separator, char textSeparator )
         : base( name, path )
      {
         CodePage = codePage;
         Separator = separator;
         TextSeparator = textSeparator;

         UpdateData( 0 );
         IsModified = false;
      }

      // Constructor to use when creating a new instance from an XML node

      internal CSVDataSource( XmlNode xmlDataSource, string baseDirectory )
         : base( xmlDataSource, baseDirectory )
      {
         XmlAttribute xmlAttribute = XmlHelper.GetAttributeByName( xmlDataSource, "CodePage" );
         // A missing attribute falls back to the system default code page, ';' and '"'; for
         // separators only the first character of the attribute value is used.
         CodePage = ( xmlAttribute != null ) ? Convert.ToInt32( xmlAttribute.Value, CultureInfo.InvariantCulture ) : Encoding.Default.CodePage;

         xmlAttribute = XmlHelper.GetAttributeByName( xmlDataSource, "Separator" );
         Separator = ( xmlAttribute != null ) ? xmlAttribute.Value[0] : ';';

         xmlAttribute = XmlHelper.GetAttributeByName( xmlDataSource, "TextSeparator" );
         TextSeparator = (xmlAttribute != null) ? xmlAttribute.Value[0] : '"';

         UpdateData( 0 );
         IsModified = false;
      }

      internal int CodePage
      {
         get;
         set;
      }

      internal char Separator
      {
         get;
         set;
      }

      internal char TextSeparator
      {
         get;
         set;
      }

      public override string TypeName
      {
         get
         {
            return Resources.Strings.CSVDataSource;
         }
      }

      ///////////////////////////////////////////////////////////////////////////
      // This method saves the data source and returns the XML node object
      // it represents in the project

      public override XmlNode Save( XmlNode xmlParent, string baseDirectory )
      {
         XmlNode xmlDataSource = base.Save( xmlParent, baseDirectory );

         XmlHelper.AppendAttribute( xmlDataSource, "Type", "CSV" );
         // Numbers are written with the invariant culture so that the XML constructor's
         // Convert.ToInt32 call reads them back.
         XmlHelper.AppendAttribute( xmlDataSource, "CodePage", CodePage.ToString( CultureInfo.InvariantCulture ) );
         XmlHelper.AppendAttribute( xmlDataSource, "Separator", Separator.ToString() );
         XmlHelper.AppendAttribute( xmlDataSource, "TextSeparator", TextSeparator.ToString() );

         return xmlDataSource;
      }

      public override bool SaveData()
      {
         if( IsModified == false )
         {
            return true;
         }

         // Yes writes the file, No drops the changes by clearing the flag without writing, and
         // Cancel returns false with the flag left set.
         DialogResult dialogResult = System.Windows.Forms.MessageBox.Show( Resources.Messages.SaveCSVData, Resources.Captions.SaveCSVData, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
         if( dialogResult == DialogResult.Cancel )
         {
            return false;
         }

         // A failed export returns false and keeps IsModified set, so the data is still seen as
         // unsaved.
         if( dialogResult == DialogResult.Yes && !Export( Path ) )
         {
            return false;
         }

         IsModified = false;

         return true;
      }

      internal bool Export( string path )
      {
         try
         {
            // The file is overwritten in the chosen code page. A field that holds a separator or
            // a text separator is quoted with the text separator, doubling those inside, as
            // ParseRow reads it back.
            using( StreamWriter file = new StreamWriter( path, false, Encoding.GetEncoding( CodePage ) ) )
            {
               // The header line is written only when there are columns.
               if( Columns.Length > 0 )
               {
                     string headersRow = QuoteField( Columns[0].Header );
                     for( int i = 1; i < Columns.Length; i++ )
                     {
                        headersRow = headersRow + Separator.ToString() + QuoteField( Columns[i].Header );
                     }
                     file.WriteLine( headersRow );
               }

               foreach( string[] fields in Rows )
               {
                  if( fields.Length > 0 )
                  {
                     string row = QuoteField( fields[0] );
                     // Each row is written with as many fields as there are columns, and rows with
                     // no fields are skipped.
                     for( int i = 1; i < Columns.Length; i++ )
                     {
                        row = row + Separator.ToString() + QuoteField( fields[i] );
                     }
                     file.WriteLine( row );
                  }
               }
            }

            // Any exception while writing is swallowed, and the caller sees only false.
            return true;
         }
         catch
         {
         }

         return false;
      }

      /// <summary>
      /// cMaxRows of 0 reads every line; for example, 5 reads the header and at most five data
      /// lines.
      /// </summary>
      internal void UpdateData( int cMaxRows )
      {
         try
         {
            List<string> headers = new List<string>();

            // If the file is missing, the method returns before Rows is cleared, so the existing
            // rows and columns stay as they are.
            if( File.Exists( _Path ) == false )
            {
               return;
            }

            Rows.Clear();

            List<List<string>> rows = new List<List<string>>();

            using( StreamReader file = new StreamReader( _Path, Encoding.GetEncoding( CodePage ), true ) )
            {
               string line = file.ReadLine();
               if( line == null )
               {
                  // An empty file leaves Rows cleared and Columns unchanged.
                  return;
               }

               headers = ParseRow( line );

               int cRow = 0;
               while( ( ( cMaxRows == 0 ) || ( cRow < cMaxRows ) ) && ( ( line = file.ReadLine() ) != null ) )
               {
                  // AddRow may lengthen headers, so a row wider than the header line adds unnamed
                  // columns.
                  AddRow( line, headers, rows );
                  ++cRow;
               }
            }

            ColumnDescription[] columns = new ColumnDescription[headers.Count];
            IEnumerator<string> headersEnumerator = headers.GetEnumerator();
            headersEnumerator.Reset();
            int i = 0;

            if( Columns != null)
            {
               // Column widths are kept by position from the previous Columns. For example, with
               // two old columns and four headers, columns 0 and 1 keep their widths and columns 2
               // and 3 get -1.
               while( i < Columns.Length )
               {
                  if (headersEnumerator.MoveNext() == false)
                  {
                     break;
                  }

                  columns[i] = new ColumnDescription(headersEnumerator.Current, Columns[i].Width);
                  ++i;
               }
            }

            while( headersEnumerator.MoveNext() )
            {
               columns[i] = new ColumnDescription(headersEnumerator.Current, -1);
               ++i;
            }
            Columns = columns;

            // Short rows are padded with empty strings so that every row has exactly one field per
            // column, as Export indexes it.
            foreach( List<string> row in rows)
            {
               for (int j = row.Count; j < columns.Length; j++)
               {
                  row.Add( "" );
               }
            }

            foreach( List<string> row in rows )
            {
               Rows.Add(row.ToArray());
            }
         }
         catch( Exception e)
         {
            // Failures are only traced, which can leave Rows partly filled or cleared.
            System.Diagnostics.Trace.WriteLine("CSVDataSource.UpdateData: " + e.Message);
         }
      }

      public override void UpdateData()
      {
         UpdateData( 0 );
      }

      public override bool Equals(object obj)
      {
         CSVDataSource dataSource = obj as CSVDataSource;
         if (dataSource == null)
         {
            return false;
         }

         // Paths are compared without regard to case; a null or non-CSV object is never equal.
         return String.Compare(dataSource.Path, Path, true) == 0;
      }

      public override int GetHashCode()
      {
         return Path == null ? "".GetHashCode() : Path.GetHashCode();
      }

      private void AddRow( string row, List<string> headers, List<List<string>> rows )
      {
         if (row == null)
         {
            return;
         }
         
         var fields = ParseRow(row);
         // A blank line parses to no fields and is dropped, so it never becomes a row.
         if ( fields.Count < 1 )
         {
            return;
         }

         for( int i = headers.Count; i < fields.Count; i++ )
         {
            headers.Add(""); 
         }

         rows.Add( fields );
      }

      private List<string> ParseRow( string row )
      {
         List<string> fields = new List<string>();

         int begin = 0;
         // A separator splits fields only while fInside is true, which flips at each text
         // separator. For example, with ';' and '"', a;"b;c";d gives a, b;c and d.
         bool fInside = true;

         for( int i = 0; i < row.Length; i++ )
         {
            if( row[i] == TextSeparator )
            {
               fInside = !fInside;
            }

            if( fInside && ( row[i] == Separator ) )
            {
               fields.Add( TrimQuotes( row.Substring( begin, i - begin ) ) );
               begin = i + 1;
            }
         }

         // A trailing separator adds no empty last field: a;b; gives only a and b.
         if( begin < row.Length )
         {
            fields.Add( TrimQuotes( row.Substring( begin, row.Length - begin ) ) );
         }

         return fields;
      }

      private string QuoteField( string field )
      {
         // A field is quoted only when it holds a separator or a text separator. For example, say
         // "hi"; bye becomes "say ""hi""; bye".
         if( ( field == null ) || ( ( field.IndexOf( Separator ) < 0 ) && ( field.IndexOf( TextSeparator ) < 0 ) ) )
         {
            return field;
         }

         return TextSeparator.ToString() + field.Replace( TextSeparator.ToString(), new string( TextSeparator, 2 ) ) + TextSeparator.ToString();
      }

      private string TrimQuotes( string str )
      {
         // The quotes are removed only when the field both starts and ends with the text
         // separator, and doubled ones inside are then halved; a field of just two quotes becomes
         // empty.
         return ( str != null ) && ( str.Length >= 2 ) && ( str[0] == TextSeparator ) && ( str[str.Length - 1] == TextSeparator ) ? str.Substring( 1, str.Length - 2 ).Replace( new string( TextSeparator, 2 ), TextSeparator.ToString() ) : str;
      }

      /// <summary>
      /// File.Exists is false for an empty path, so this instance never reads a file and keeps no
      /// rows.
      /// </summary>
      public static new CSVDataSource Empty = new CSVDataSource( "Empty", "", 0, ',', ';' );
   }
}
