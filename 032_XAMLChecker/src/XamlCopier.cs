using System.Xml;

namespace XAMLChecker
{
  /// <summary>
  /// The copy without x:Class and UserControl.Triggers that MainWindow.CopyXAML makes; it touches no WPF type.
  /// </summary>
  public static class XamlCopier
  {
    public static void Copy(string inputFileName, string outputFileName)
    {
      XmlDocument doc = new XmlDocument();
      // With no resolver, loading does not fetch external DTDs or entities.
      doc.XmlResolver = null;
      doc.Load(inputFileName);
      XmlAttribute classAttribute = null;
      // The match is on the literal qualified name, so the attribute is found only when its
      // prefix is "x".
      foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
      {
        if (attr.Name == "x:Class")
        {
          classAttribute = attr;
          break;
        }
      }

      XmlNode triggersNode = null;
      // Only direct children of the root are searched, case-insensitively, and only the first
      // match is removed.
      foreach (XmlNode node in doc.DocumentElement.ChildNodes)
      {
        if (string.Compare(node.Name, "UserControl.Triggers", true) == 0)
        {
          triggersNode = node;
          break;
        }
      }

      // Removal is done after both loops so the collections are not changed while being
      // enumerated.
      if (triggersNode != null)
        doc.DocumentElement.RemoveChild(triggersNode);
      
      if (classAttribute != null)
        doc.DocumentElement.Attributes.Remove(classAttribute);

      // Save replaces any existing file, so if both paths are the same the source is
      // overwritten.
      doc.Save(outputFileName);
    }
  }
}
