/*
 * Base class for a voting option with a display name, a number, a used flag and a vote count, each
 * raising PropertyChanged when it changes. An optional ICollectionDataValidator, the owning voting
 * model, is asked to revalidate whenever Used changes, so the owner's overall validity follows
 * which variants are used. Only Used is written to and read from XML here.
 */
using DRANEZA.Common.ViewModels.Base;
using ZalviRa.Interfaces;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using XmlHelper = DRANEZA.Common.Helpers.XmlHelper;

namespace ZalviRa.Models
{
  internal abstract class VariantModelBase : ViewModelBase
  {
    private static readonly PropertyChangedEventArgs _pcea_number = new PropertyChangedEventArgs("Number");
    private static readonly PropertyChangedEventArgs _pcea_name = new PropertyChangedEventArgs("Name");
    private static readonly PropertyChangedEventArgs _pcea_used = new PropertyChangedEventArgs("Used");
    private static readonly PropertyChangedEventArgs _pcea_voteCount = new PropertyChangedEventArgs("VoteCount");
    private string _name = string.Empty;
    private int _number;
    private bool _used;
    private int _voteCount;


    public int Number
    {
      get { return _number; }
      set
      {
        if (_number != value)
        {
          _number = value;
          OnPropertyChanged(_pcea_number);
        }
      }
    }

    public string Name
    {
      get { return _name; }
      set
      {
        if (_name != value)
        {
          _name = value;
          OnPropertyChanged(_pcea_name);
        }
      }
    }

    public bool Used
    {
      get { return _used; }
      set
      {
        if (_used != value)
        {
          // This variant validates itself before the owner's ValidateAll runs, so the owner sees
          // this variant's updated errors.
          _used = value;
          ValidateProperties();
          RevalidateAll();
          OnPropertyChanged(_pcea_used);
        }
      }
    }

    public int VoteCount
    {
      get { return _voteCount; }
      set
      {
        if (_voteCount != value)
        {
          _voteCount = value;
          OnPropertyChanged(_pcea_voteCount);
        }
      }
    }

    public ICollectionDataValidator CollectionDataValidator { get; private set; }

    public VariantModelBase(string name, int number, ICollectionDataValidator dataValidator = null)
    {
      CollectionDataValidator = dataValidator;
      Name = name;
      Number = number;
    }

    /// <summary>
    /// Used is copied before CollectionDataValidator is assigned, so the RevalidateAll that this
    /// copy triggers finds no validator and does not revalidate the owner.
    /// </summary>
    public VariantModelBase(VariantModelBase vmb, ICollectionDataValidator dataValidator = null)
    {
      Name = vmb.Name;
      Number = vmb.Number;
      Used = vmb.Used;
      CollectionDataValidator = dataValidator;
    }

    /// <summary>
    /// With no validator, a Used change only revalidates this variant.
    /// </summary>
    protected virtual void RevalidateAll()
    {
      if (CollectionDataValidator != null)
      {
        CollectionDataValidator.ValidateAll();
      }
    }

    public override void Load(XElement customElement)
    {
      if (customElement is null)
        return;
      // USED
      bool val = false;
      // A missing or unparsable attribute leaves val false, so the variant loads as unused.
      bool.TryParse(XmlHelper.GetAttributeValue(customElement, _pcea_used.PropertyName), out val);
      Used = val;
    }

    public override void Save(XElement customElement)
    {
      if (customElement is null)
        return;
      // USED
      customElement.Add(new XAttribute(_pcea_used.PropertyName, Used));
    }
  }
}
