/*
 * Holds the SMS text of one voting variant, checks it only while Used is set, and stores it as an
 * XML attribute next to the base variant data. The setter ignores unchanged text. Otherwise it
 * validates the text, calls RevalidateAll and raises PropertyChanged, and both Load and the copy
 * constructor go through that setter.
 */
using DRANEZA.Common.Helpers;
using DRANEZA.Common.Log;
using ZalviRa.Interfaces;
using ZalviRa.Localization;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace ZalviRa.Models
{
    class SingleVariantModel : VariantModelBase
    {
        //--fields----------------------------------------------       
        private String _smsText = String.Empty;
      
        private static readonly PropertyChangedEventArgs _pcea_smsText = new PropertyChangedEventArgs("SmsText");

        //--props-----------------------------------------------

        public String SmsText
        {
            get
            {
                return _smsText;
            }
            set
            {
                if (_smsText != value)
                {
                    _smsText = value;
                    ValidateSmsText();
                    RevalidateAll();
                    this.OnPropertyChanged(_pcea_smsText);
                }
            }
        }

        public Int32 SmsTextMaxLength
        {
            get
            {
                // Limit used both by the length check below and for binding.
                return 20;
            }
        }

        //--constructors-----------------------------------------
        public SingleVariantModel(String name, Int32 number, ICollectionDataValidator dataValidator)
            : base(name, number, dataValidator)
        {

        }

        public SingleVariantModel(SingleVariantModel svb, ICollectionDataValidator dataValidator)
            : base(svb, dataValidator)
        {
            // Copying through the setter validates the copy; an empty source text equals the
            // initial value and so skips validation.
            SmsText = svb.SmsText;
        }

        //--methods----------------------------------------------        
        private void ValidateSmsText()
        {
            this.ClearErrors(_pcea_smsText.PropertyName);
            // There is no early return, so a blank text over the limit, such as 25 spaces, gets
            // both the empty error and the too-long error.
            if (this.Used && String.IsNullOrWhiteSpace(_smsText))
            {
                base.AddError(_pcea_smsText.PropertyName, Helper.ResolveString("Validation_Err_SmsText_Empty"));
            }

            if (this.Used && _smsText.Length > SmsTextMaxLength)
            {
                base.AddError(_pcea_smsText.PropertyName, Helper.ResolveString("Validation_Err_SmsText_TooLong"));
            }
        }

        public override void ValidateProperties()
        {
            ValidateSmsText();
        }

        public override void Load(XElement customElement)
        {
            if (customElement == null)
                return;

            SmsText = XmlHelper.GetAttributeValue(customElement, _pcea_smsText.PropertyName);
            base.Load(customElement);
        }

        public override void Save(XElement customElement)
        {
            if (customElement == null)
                return;

            // The attribute name matches the one Load reads, so saved text loads back into
            // SmsText.
            customElement.Add(new XAttribute(_pcea_smsText.PropertyName, SmsText));
            base.Save(customElement);
        }
    }
}
