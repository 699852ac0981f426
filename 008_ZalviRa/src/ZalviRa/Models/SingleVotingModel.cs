/*
 * Reads SMS messages from one phone over a serial port and counts a vote for each variant whose
 * SMS text matches a message's text, ignoring case. The base class runs WorkingFunc on a
 * background thread. Each pass pulls all messages from PhoneModel, raises vote counts and, at most
 * once per refresh interval, writes a statistics file from VarsForGenerator. Variants and
 * VarsForGenerator hold the same variant objects in the same order, and the constructor, Load and
 * Clone rebuild both together. Property setters push the phone settings into PhoneModel and
 * revalidate, and ValidateAll combines this model's own errors with the state of the used
 * variants.
 */
using GsmComm.GsmCommunication;
using GsmComm.PduConverter;
using DRANEZA.Common.Helpers;
using DRANEZA.Common.Log;
using DRANEZA.Common.Models;
using ZalviRa.Helpers;
using ZalviRa.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PhoneModel = DRANEZA.Common.Models.PhoneModel;
using ValidationHelper = DRANEZA.Common.Helpers.ValidationHelper;
using XmlHelper = DRANEZA.Common.Helpers.XmlHelper;
using Strings = ZalviRa.Localization.Helper;

namespace ZalviRa.Models
{
  internal class SingleVotingModel : VotingModelBase
  {
    private static readonly PropertyChangedEventArgs _pcea_phoneNumber = new PropertyChangedEventArgs("PhoneNumber");
    private static readonly PropertyChangedEventArgs _pcea_comPortName = new PropertyChangedEventArgs("ComPortName");
    private static readonly PropertyChangedEventArgs _pcea_comPortBaudRate = new PropertyChangedEventArgs("ComPortBaudRate");
    private static readonly TimeSpan ReconnectTimeout = new TimeSpan(0, 0, 10);
    private static readonly string VariantElementName = "Variant";    
    /// <summary>
    /// Serial port names read once in the constructor, with duplicates removed; ports attached
    /// later appear only in a newly built model.
    /// </summary>
    private readonly List<String> _comPorts;
    private string _phoneNumber = string.Empty;
    private string _comPortName = string.Empty;
    private int _comPortBaudRate = PhoneModel.DefaultBaudRate;
    private readonly List<SingleVariantModel> _variants = new List<SingleVariantModel>();
    /// <summary>
    /// Holds the same SingleVariantModel instances as _variants, typed as the base class so the
    /// list can be passed to StatFileGenerator.GenerateFile.
    /// </summary>
    private readonly List<VariantModelBase> _varsForGenerator = new List<VariantModelBase>();
    private PhoneModel _phoneModel;

    public string PhoneNumber
    {
      get { return _phoneNumber; }
      set
      {
        // The equality check keeps a repeated value from revalidating and raising PropertyChanged.
        // A real change is also copied into PhoneModel, so PhoneModel must already exist when this
        // setter runs.
        if (_phoneNumber != value)
        {
          _phoneNumber = value;
          PhoneModel.PhoneNumber = value;
          ValidatePhoneNumber();
          OnPropertyChanged(_pcea_phoneNumber);
        }
      }
    }

    public string ComPortName
    {
      get { return _comPortName; }
      set
      {
        if (_comPortName != value)
        {
          _comPortName = value;
          PhoneModel.ComPortName = value;
          ValidateComPortName();
          OnPropertyChanged(_pcea_comPortName);
        }
      }
    }

    public int ComPortBaudRate
    {
      get { return _comPortBaudRate; }
      set
      {
        if (_comPortBaudRate != value)
        {
          _comPortBaudRate = value;
          PhoneModel.ComPortBaudRate = value;
          ValidateComPortBaudRate();
          OnPropertyChanged(_pcea_comPortBaudRate);
        }
      }
    }

    public List<String> ComPorts
    {
      get { return _comPorts; }
    }

    public List<Int32> BaudRates
    {
      // Builds a new list from the allowed baud rates on every read.
      get { return ValidationHelper.ComPortBaudRates.ToList(); }
    }

    public Int32 PhoneNumberMaxLength
    {
      get { return 20; }
    }

    public List<SingleVariantModel> Variants
    {
      get { return _variants; }
    }

    public List<VariantModelBase> VarsForGenerator
    {
      get { return _varsForGenerator; }
    }

    public DRANEZA.Common.Models.PhoneModel PhoneModel
    {
      get { return _phoneModel; }
      set { _phoneModel = value; }
    }

    /// <summary>
    /// The base constructor sets RefreshTimeout, and that setter calls this class's ValidateAll
    /// before the body below runs. Variants is still empty at that point, so Valid starts false.
    /// The body then creates VariantsCount (8) variants, numbered 1 to 8.
    /// </summary>
    public SingleVotingModel(Logger logger)
      : base(logger)
    {
      // TITLE
      Title = Strings.ResolveString("Title_SingleVotingModel");
      // VARIANTS
      for (Int32 ix = 0; ix < VariantsCount; ++ix)
      {
        // Example: with a template of "Variant {0}", ix 0 gives the name "Variant 1" and the
        // number 1.
        SingleVariantModel variant
          = new SingleVariantModel(String.Format(Strings.ResolveString("Template_VariantName"), ix + 1), ix + 1, this);
        variant.ValidateProperties();
        Variants.Add(variant);
        VarsForGenerator.Add(variant);
      }

      // COM PORTS
      _comPorts = SerialPort.GetPortNames().Distinct().ToList();
      // MODEL
      PhoneModel = new PhoneModel();

      // ValidateProperties must run before ValidateAll, because ValidateAll reads HasErrors, which
      // the property validators fill.
      ValidateProperties();
      ValidateAll();
    }

    public void Disconnect()
    {
      // ProgramSettings must be set before this call. Its flag is copied first so that
      // PhoneModel.Disconnect sees the current setting.
      PhoneModel.RemoveSmsOnDisconnect = ProgramSettings.RemoveSmsOnDisconnect;
      PhoneModel.Disconnect();
    }

    /// <summary>
    /// Clears earlier phone-number errors, then adds at most one: one for an empty or whitespace
    /// number, or one for a mismatch with PhoneNumberPattern.
    /// </summary>
    private void ValidatePhoneNumber()
    {
      ClearErrors(_pcea_phoneNumber.PropertyName);
      if (String.IsNullOrWhiteSpace(_phoneNumber))
      {
        AddError(_pcea_phoneNumber.PropertyName, Strings.ResolveString("Validation_Err_PhoneNumber_Empty"));
      }
      else
      {
        if (!Regex.IsMatch(_phoneNumber, DRANEZA.Common.Helpers.ValidationHelper.PhoneNumberPattern))
        {
          AddError(_pcea_phoneNumber.PropertyName, Strings.ResolveString("Validation_Err_PhoneNumber_WrongFormat"));
        }
      }

      // Valid is set from every error on this model, not only from this property's errors.
      Valid = !HasErrors;
    }

    private void ValidateComPortName()
    {
      ClearErrors(_pcea_comPortName.PropertyName);
      if (String.IsNullOrWhiteSpace(_comPortName))
      {
        AddError(_pcea_comPortName.PropertyName, Strings.ResolveString("Validation_Err_ComPortName_Empty"));
      }

      Valid = !HasErrors;
    }

    private void ValidateComPortBaudRate()
    {
      ClearErrors(_pcea_comPortBaudRate.PropertyName);
      if (!ValidationHelper.ValidateBaudRate(_comPortBaudRate))
      {
        AddError(_pcea_comPortBaudRate.PropertyName, Strings.ResolveString("Validation_Err_ComPortBaudRate_WrongNumber"));
      }

      Valid = !HasErrors;
    }

    public override void ValidateProperties()
    {
      ValidatePhoneNumber();
      ValidateComPortName();
      ValidateComPortBaudRate();

      base.ValidateProperties();
    }

    /// <summary>
    /// Reads the attributes written by Save. A missing or unparsable baud rate becomes 0 through
    /// TryParse and is then validated like any other value.
    /// </summary>
    public override void Load(XElement customElement)
    {
      if (customElement is null)
        return;
      // PHONE NUMBER
      PhoneNumber = XmlHelper.GetAttributeValue(customElement, _pcea_phoneNumber.PropertyName);
      // COM PORT
      ComPortName = XmlHelper.GetAttributeValue(customElement, _pcea_comPortName.PropertyName);
      // BAUD RATE
      Int32 val = 0;
      Int32.TryParse(XmlHelper.GetAttributeValue(customElement, _pcea_comPortBaudRate.PropertyName), out val);
      ComPortBaudRate = val;

      // Existing variants are dropped and rebuilt from the Variant child elements in document
      // order, numbered from 1. Their count follows the XML, not VariantsCount, so an element with
      // no Variant children leaves no variants.
      Variants.Clear();
      VarsForGenerator.Clear();
      Int32 ixVariant = 0;
      foreach (XElement xVariant in customElement.Elements(VariantElementName))
      {
        // CREATE MODEL
        String name = String.Format(Strings.ResolveString("Template_VariantName"), ixVariant + 1);
        SingleVariantModel variant = new SingleVariantModel(name, ixVariant + 1, this);
        // LOAD SETTINGS
        variant.Load(xVariant);
        variant.ValidateProperties();
        // ADD MODEL
        Variants.Add(variant);
        VarsForGenerator.Add(variant);

        ixVariant++;
      }

      // base.Load runs last. It sets StatisticFileName and RefreshTimeout, whose setters call
      // ValidateAll after the new variants are in place.
      base.Load(customElement);
    }

    /// <summary>
    /// Writes the same attribute names Load reads and one Variant child per variant in list order,
    /// so Load restores the variants with the same numbering.
    /// </summary>
    public override void Save(XElement customElement)
    {
      if (customElement is null)
        return;
      // PHONE NUMBER
      customElement.Add(new XAttribute(_pcea_phoneNumber.PropertyName, PhoneNumber));
      // COM PORT
      customElement.Add(new XAttribute(_pcea_comPortName.PropertyName, ComPortName));
      // BAUD RATE
      customElement.Add(new XAttribute(_pcea_comPortBaudRate.PropertyName, ComPortBaudRate));

      foreach (SingleVariantModel variant in Variants)
      {
        XElement xVariant = new XElement(VariantElementName);
        customElement.Add(xVariant);
        // SAVE SETTINGS
        variant.Save(xVariant);
      }

      base.Save(customElement);
    }

    internal override void OnStart()
    {
      // no op
    }

    internal override void OnStop()
    {
      // no op
    }

    internal override void OnStopInternal()
    {
      // no op
    }

    /// <summary>
    /// Called from the base class's worker loop, with about 500 ms between passes, until the loop
    /// stops. An exception from GetAllMessages leaves this method and stops the thread through the
    /// base class. An exception from stat file generation is only logged.
    /// </summary>
    internal override void WorkingFunc()
    {
      List<DecodedShortMessage> messages = PhoneModel.GetAllMessages();
      if (messages != null)
      {
        foreach (DecodedShortMessage message in messages)
        {
          // VOTE COUNT
          SingleVariantModel variantModel =
            Variants.Find(m => String.Compare(m.SmsText, message.Data.UserDataText, true) == 0);
          // logging...
          Logger.LogMessage(message);
          if (variantModel != null)
          {
            variantModel.VoteCount++;
            Logger.LogText($"Vote count for {variantModel.Name} is {variantModel.VoteCount}");
          }
        }
      }

      // GENERATE STAT FILE
      try
      {
        // LastRefreshTime is set only below, so it starts at DateTime.MinValue and the first pass
        // writes the file. After that, with RefreshTimeout 5, the file is rewritten once more than
        // 5 seconds have passed.
        if (DateTime.Now - LastRefreshTime > RefreshTimeoutTS)
        {
          StatFileGenerator.GenerateFile(StatisticFileName, VarsForGenerator);
          // Updated only after a successful write, so a failed write is tried again on the next
          // pass.
          LastRefreshTime = DateTime.Now;
        }
      }
      catch (Exception e)
      {
        Logger.LogException(e);
      }
    }

    public override void OnLanguageChanged()
    {
      Title = Strings.ResolveString("Title_SingleVotingModel");
      // Only the names of the variants present are re-resolved.
      for (Int32 ix = 0; ix < Variants.Count; ++ix)
      {
        Variants[ix].Name = String.Format(Strings.ResolveString("Template_VariantName"), ix + 1);
      }
    }

    /// <summary>
    /// Valid needs no errors on this model, at least one used variant, and no used variant with
    /// errors; errors on unused variants are ignored. Example: if every variant is unused, the
    /// result is false even when every field is valid.
    /// </summary>
    public override void ValidateAll()
    {
      Valid = !HasErrors
              && Variants.Any(v => v.Used) && !Variants.Any(v => v.Used && v.HasErrors);
    }

    public override object Clone()
    {
      // The initializer runs the setters, so each copied value is revalidated and pushed into the
      // new model's PhoneModel. The new model's constructor has already built default variants,
      // which are cleared below.
      SingleVotingModel role
        = new SingleVotingModel(Logger)
        {
          StatisticFileName = StatisticFileName,
          RefreshTimeout = RefreshTimeout,
          StatFileGenerator = StatFileGenerator,
          // single model
          ComPortName = ComPortName,
          ComPortBaudRate = ComPortBaudRate,
          PhoneNumber = PhoneNumber
        };

      // SINGLE VARIANTS
      role.Variants.Clear();
      role.VarsForGenerator.Clear();
      Variants.ForEach(v =>
                       {
                         // Each copy is bound to the new model, so a Used change on a copy
                         // revalidates the clone and not this model.
                         SingleVariantModel variant = new SingleVariantModel(v, role);
                         role.Variants.Add(variant);
                         role.VarsForGenerator.Add(variant);
                       });

      // globals
      role.ValidateProperties();
      role.ValidateAll();

      return role;
    }
  }
}
