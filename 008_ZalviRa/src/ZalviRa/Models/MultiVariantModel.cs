/*
 * Holds the phone connection settings of one voting variant (phone number, serial port name and
 * baud rate) and keeps a PhoneModel in step with them. Each setter ignores an unchanged value.
 * Otherwise it stores the field, copies the value into PhoneModel, validates that property, calls
 * RevalidateAll and raises PropertyChanged. All three checks add errors only while Used is true.
 * The port check asks the shared IMultiDataValidator whether more than one used variant holds the
 * same port. Load and Save move the three values through XML attributes named after the
 * properties, then hand the element to the base class.
 */
using GsmComm.GsmCommunication;
using DRANEZA.Common.Helpers;
using DRANEZA.Common.Models;
using ZalviRa.Interfaces;
using ZalviRa.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ZalviRa.Models
{
    class MultiVariantModel : VariantModelBase
    {
        //--fields----------------------------------------------
        private readonly List<String> _comPorts;
        private String _phoneNumber = String.Empty;
        private String _comPortName = String.Empty;
        private Int32 _comPortBaudRate = PhoneModel.DefaultBaudRate;

        /// <summary>
        /// Shared event args whose PropertyName also serves as the error key and the XML attribute
        /// name, so renaming one changes the saved format too.
        /// </summary>
        private static readonly PropertyChangedEventArgs _pcea_phoneNumber = new PropertyChangedEventArgs("PhoneNumber");
        private static readonly PropertyChangedEventArgs _pcea_comPortName = new PropertyChangedEventArgs("ComPortName");
        private static readonly PropertyChangedEventArgs _pcea_comPortBaudRate = new PropertyChangedEventArgs("ComPortBaudRate");

        //--props-----------------------------------------------
        public String PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                if (_phoneNumber != value)
                {
                    _phoneNumber = value;
                    this.PhoneModel.PhoneNumber = value;
                    ValidatePhoneNumber();
                    RevalidateAll();
                    this.OnPropertyChanged(_pcea_phoneNumber);
                }
            }
        }

        public String ComPortName
        {
            get
            {
                return _comPortName;
            }
            set
            {
                if (_comPortName != value)
                {
                    _comPortName = value;
                    this.PhoneModel.ComPortName = value;
                    ValidateComPortName();
                    RevalidateAll();
                    this.OnPropertyChanged(_pcea_comPortName);
                }
            }
        }

        public Int32 ComPortBaudRate
        {
            get
            {
                return _comPortBaudRate;
            }
            set
            {
                if (_comPortBaudRate != value)
                {
                    _comPortBaudRate = value;
                    this.PhoneModel.ComPortBaudRate = value;
                    ValidateComPortBaudRate();
                    RevalidateAll();
                    this.OnPropertyChanged(_pcea_comPortBaudRate);
                }
            }
        }

        public List<String> ComPorts
        {
            get
            {
                return _comPorts;
            }
        }

        public List<Int32> BaudRates
        {
            get
            {
                // ToList builds a new list on every read, so callers can change it without
                // altering ValidationHelper's rates.
                return ValidationHelper.ComPortBaudRates.ToList();
            }
        }

        public IMultiDataValidator MultiDataValidator
        {
            get;
            private set;
        }

        public PhoneModel PhoneModel
        {
            get;
            private set;
        }

        public Int32 PhoneNumberMaxLength
        {
            get
            {
                // Fixed limit exposed for binding; the phone number check below tests only the
                // pattern, not this length.
                return 20;
            }
        }

        //--constructors-----------------------------------------
        public MultiVariantModel(String name, Int32 number, IMultiDataValidator multiDataValidator, ICollectionDataValidator collDataValidator)
            : base(name, number, collDataValidator)
        {
            _comPorts = System.IO.Ports.SerialPort.GetPortNames().Distinct().ToList();
            this.MultiDataValidator = multiDataValidator;
            this.PhoneModel = new PhoneModel();
        }

        public MultiVariantModel(MultiVariantModel mvm, IMultiDataValidator multiDataValidator, ICollectionDataValidator collDataValidator)
            : base(mvm, collDataValidator)
        {
            _comPorts = System.IO.Ports.SerialPort.GetPortNames().Distinct().ToList();
            // PhoneModel and MultiDataValidator must exist before the setters below run, since
            // every setter writes into PhoneModel and the port check calls MultiDataValidator.
            this.PhoneModel = new PhoneModel();
            this.MultiDataValidator = multiDataValidator;
            // Copies go through the setters, so each changed value is validated; a value equal to
            // the initial one (empty string or PhoneModel.DefaultBaudRate) leaves the setter idle
            // and unvalidated.
            this.ComPortName = mvm.ComPortName;
            this.ComPortBaudRate = mvm.ComPortBaudRate;
            this.PhoneNumber = mvm.PhoneNumber;
        }

        //--methods----------------------------------------------
        private void ValidatePhoneNumber()
        {
            // Old messages are cleared first; for an unused variant nothing more is added, so it
            // carries no phone number error.
            ClearErrors(_pcea_phoneNumber.PropertyName);
            if (Used && String.IsNullOrWhiteSpace(_phoneNumber))
            {
                base.AddError(_pcea_phoneNumber.PropertyName, Helper.ResolveString("Validation_Err_PhoneNumber_Empty"));
                // Returning here keeps a single message: a blank number is reported as empty, not
                // also as wrongly formatted.
                return;
            }
            if (Used && !Regex.IsMatch(_phoneNumber, ValidationHelper.PhoneNumberPattern))
            {
                base.AddError(_pcea_phoneNumber.PropertyName, Helper.ResolveString("Validation_Err_PhoneNumber_WrongFormat"));
            }
        }
        private void ValidateComPortName()
        {
            ClearErrors(_pcea_comPortName.PropertyName);
            if (Used && String.IsNullOrWhiteSpace(_comPortName))
            {
                base.AddError(_pcea_comPortName.PropertyName, Helper.ResolveString("Validation_Err_ComPortName_Empty"));
                return;
            }
            
            // Fails when two or more used variants share this port name ignoring case; for
            // example, two used variants both on COM3 each get this error.
            if (Used && !this.MultiDataValidator.ValidateComPort(this.ComPortName))
            {
                base.AddError(_pcea_comPortName.PropertyName, Helper.ResolveString("Validation_Err_ComPortName_Equals"));
            }
        }

        private void ValidateComPortBaudRate()
        {
            ClearErrors(_pcea_comPortBaudRate.PropertyName);
            if (Used && !ValidationHelper.ValidateBaudRate(_comPortBaudRate))
            {
                base.AddError(_pcea_comPortBaudRate.PropertyName, Helper.ResolveString("Validation_Err_ComPortBaudRate_WrongNumber"));
            }
        }

        public override void ValidateProperties()
        {
            ValidateComPortName();
            ValidateComPortBaudRate();
            ValidatePhoneNumber();
        }

        public override void Load(XElement customElement)
        {
            if (customElement == null)
                return;

            PhoneNumber = XmlHelper.GetAttributeValue(customElement, _pcea_phoneNumber.PropertyName);
            ComPortName = XmlHelper.GetAttributeValue(customElement, _pcea_comPortName.PropertyName);
            // A missing or non-numeric attribute leaves 0 after TryParse, and that 0 then goes
            // through the baud rate check like any other value.
            Int32 iBaudRate = 0;
            Int32.TryParse(XmlHelper.GetAttributeValue(customElement, _pcea_comPortBaudRate.PropertyName), out iBaudRate);
            ComPortBaudRate = iBaudRate;
            // base.Load runs after the three setters; MultiVotingModel.Load calls
            // ValidateProperties again once this returns.
            base.Load(customElement);
        }

        public override void Save(XElement customElement)
        {
            if (customElement == null)
                return;
            // Attribute names match those read in Load, so a saved element loads back into the
            // same properties.
            customElement.Add(new XAttribute(_pcea_phoneNumber.PropertyName, PhoneNumber));
            customElement.Add(new XAttribute(_pcea_comPortName.PropertyName, ComPortName));
            customElement.Add(new XAttribute(_pcea_comPortBaudRate.PropertyName, ComPortBaudRate));
            base.Save(customElement);
        }
    }
}
