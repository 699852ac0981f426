using System.IO;
using System.Xml;
using XAMLChecker;
using Xunit;

public class XamlCopierTests
{
  [Fact]
  public void CopyDropsClassAndTriggersAndKeepsTheRest()
  {
    string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Directory.CreateDirectory(dir);
    string input = Path.Combine(dir, "Title.xaml"), output = Path.Combine(dir, "Title_p.xaml");
    File.WriteAllText(input,
      "<UserControl x:Class=\"T.Title\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
      "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><UserControl.Triggers><EventTrigger/></UserControl.Triggers>" +
      "<Canvas x:Name=\"mainCanvas\"/></UserControl>");

    XamlCopier.Copy(input, output);

    var doc = new XmlDocument();
    doc.Load(output);
    Assert.Null(doc.DocumentElement.Attributes["x:Class"]);
    Assert.Single(doc.DocumentElement.ChildNodes);
    Assert.Equal("Canvas", doc.DocumentElement.FirstChild.Name);
    Assert.Contains("x:Class", File.ReadAllText(input));
  }
}
