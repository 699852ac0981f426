namespace SLStreamerLite
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;
  using DradaTia;

  /// <summary>
  /// Representes an enumeration value.
  /// </summary>
  internal class EnumValue
  {
    /// <summary>
    /// name is what the ComboBox displays through ToString; value is what is read from and written
    /// to the XML.
    /// </summary>
    public string name;
    public string value;

    public EnumValue(string name, string value)
    {
      this.name = name;
      this.value = value;
    }

    public override string ToString()
    {
      return this.name;
    }
  }

  /// <summary>
  /// Representes an enumeration.
  /// </summary>
  internal class EnumType
  {
    public string name;
    private List<EnumValue> values;

    private EnumType()
    {
      this.name = string.Empty;
      this.values = new List<EnumValue>();
    }

    /// <summary>
    /// Reads child "Enum" elements case-insensitively and skips any entry lacking a Name or Value
    /// attribute.
    /// </summary>
    public static EnumType Create(XmlNode xmlType)
    {
      EnumType enumType = new EnumType();

      foreach (XmlNode node in xmlType.ChildNodes)
      {
        if (XmlNodeType.Element == node.NodeType && 0 == string.Compare(node.Name, "Enum", true))
        {
          XmlAttribute nameAttr = XmlHelper.GetAttributeByName(node, "Name");
          XmlAttribute valueAttr = XmlHelper.GetAttributeByName(node, "Value");

          if (null != nameAttr && null != valueAttr)
          {
            enumType.values.Add(new EnumValue(nameAttr.Value, valueAttr.Value));
          }
        }
      }

      // Null, not an empty type, is returned when no entries were found. ComponentProperty relies
      // on that to use a text box instead.
      if (1 > enumType.values.Count)
      {
        return null;
      }

      return enumType;
    }

    /// <summary>
    /// Gets the pair by value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public EnumValue GetPairByValue(string value)
    {
      // Case-insensitive; returns the first match, or null when no entry has this value.
      foreach (EnumValue enumValue in this.values)
      {
        if (0 == string.Compare(enumValue.value, value, true))
        {
          return enumValue;
        }
      }

      return null;
    }

    /// <summary>
    /// Gets the values.
    /// </summary>
    public List<EnumValue> Values
    {
      get
      {
        return this.values;
      }
    }
  }

  /// <summary>
  /// Representes a component property.
  /// </summary>
  internal class ComponentProperty
  {
    private string name;
    private string value;
    private EnumType enumType;
    private string info;

    private System.Windows.Controls.TextBox textBox;
    private System.Windows.Controls.ComboBox comboBox;

    /// <summary>
    /// The Name and Value attributes must be present, since their results are dereferenced without
    /// the null check that Info gets.
    /// </summary>
    public ComponentProperty(XmlNode propertyNode, bool isReadOnly)
    {
      this.name = XmlHelper.GetAttributeByName(propertyNode, "Name").Value;
      this.value = XmlHelper.GetAttributeByName(propertyNode, "Value").Value;

      XmlAttribute infoAttribute = XmlHelper.GetAttributeByName(propertyNode, "Info");
      if (null != infoAttribute)
      {
        this.info = infoAttribute.Value;
      }

      this.enumType = EnumType.Create(propertyNode);
      if (null != this.enumType)
      {
        this.comboBox = new System.Windows.Controls.ComboBox();
        
        // Null when the stored value matches no entry, in which case nothing ends up selected.
        EnumValue value = this.enumType.GetPairByValue(this.value);
        // Read-only properties list only the current entry, so no other value can be picked.
        if (isReadOnly)
        {
          this.comboBox.Items.Add(value);
        }
        else
        {
          foreach (EnumValue item in this.enumType.Values)
          {
            this.comboBox.Items.Add(item);
          }
        }

        this.comboBox.SelectedItem = value;
      }
      else
      {
        // Exactly one of TextBox and ComboBox is non-null, depending on whether an enum type was
        // found.
        this.textBox = new System.Windows.Controls.TextBox();
        this.textBox.Text = this.value;
      }
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    public string Name
    {
      get
      {
        return this.name;
      }
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    public string Value
    {
      get
      {
        return this.value;
      }
    }

    /// <summary>
    /// Gets the type of the enum.
    /// </summary>
    public EnumType EnumType
    {
      get
      {
        return this.enumType;
      }
    }

    public System.Windows.Controls.TextBox TextBox
    {
      get
      {
        return this.textBox;
      }
    }

    public System.Windows.Controls.ComboBox ComboBox
    {
      get
      {
        return this.comboBox;
      }
    }

    public string Info
    {
      get
      {
        return this.info;
      }
    }

    /// <summary>
    /// Saves its own state to the xmlParam.
    /// </summary>
    /// <param name="xmlDoc"> The xml doc.</param>
    /// <param name="xmlParam"> The xml param.</param>
    internal void Save(XmlDocument xmlDoc, XmlNode xmlParam)
    {
      // Writes the edited control value, not the value read at construction. The enum branch
      // requires a selected item.
      if (null == this.enumType)
      {
        XmlHelper.AppendAttribute(xmlDoc, xmlParam, "Value", this.textBox.Text);
      }
      else
      {
        XmlHelper.AppendAttribute(xmlDoc, xmlParam, "Value", (this.comboBox.SelectedItem as EnumValue).value);
      }
    }
  }

  /// <summary>
  /// Represents one tab in properties dialog.
  /// </summary>
  internal class ComponentPropertyCategory
  {
    private string id;
    private List<ComponentProperty> properties = new List<ComponentProperty>();

    public ComponentPropertyCategory(string id)
    {
      this.id = id;
    }

    /// <summary>
    /// Gets the id.
    /// </summary>
    public string Id
    {
      get
      {
        return this.id;
      }
    }

    /// <summary>
    /// Gets the properties.
    /// </summary>
    public List<ComponentProperty> Properties
    {
      get
      {
        return this.properties;
      }
    }

    /// <summary>
    /// Saves its own state to the xmlSettings.
    /// </summary>
    /// <param name="xmlDoc"> The xml doc.</param>
    /// <param name="xmlSettings"> The settings node.</param>
    internal string Save(XmlDocument xmlDoc, XmlNode xmlSettings)
    {
      // Updates the Param nodes inside xmlSettings in place, so the caller's document also
      // reflects the edits.
      foreach (ComponentProperty property in this.properties)
      {
        this.SaveProperty(property, xmlDoc, xmlSettings);
      }

      // Copying into a separate document makes InnerXml hold only the new "Settings" root and its
      // copied content.
      XmlDocument tempDoc = new XmlDocument();
      XmlNode xmlSettingsCopy = tempDoc.AppendChild(tempDoc.CreateElement("Settings"));
      XmlHelper.CopyNode(tempDoc, xmlSettingsCopy, xmlSettings);
      return tempDoc.InnerXml;
    }

    /// <summary>
    /// Finds the correct Param node and calls property.Save();
    /// </summary>
    /// <param name="property">The property.</param>
    /// <param name="xmlDoc"> The xml doc.</param>
    /// <param name="xmlSettings"> The settings node.</param>
    private void SaveProperty(ComponentProperty property, XmlDocument xmlDoc, XmlNode xmlSettings)
    {
      // Matches a Param element by Name, case-insensitively, and updates only the first match. A
      // property with no matching Param is not saved.
      foreach (XmlNode node in xmlSettings.ChildNodes)
      {
        if (XmlNodeType.Element == node.NodeType && 0 == string.Compare(node.Name, "Param", true))
        {
          XmlAttribute nameAttribute = XmlHelper.GetAttributeByName(node, "Name");
          if (null != nameAttribute && 0 == string.Compare(nameAttribute.Value, property.Name, true))
          {
            property.Save(xmlDoc, node);
            break;
          }
        }
      }
    }
  }
}
