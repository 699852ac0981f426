/*
 * Bindable language entry holding only a Name, which raises PropertyChanged when it changes and
 * can be cloned into a detached copy.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using DRANEZA.Common.ViewModels.Base;

namespace DRANEZA.Common.Models
{
    public class LanguageModel : ViewModelBase, ICloneable
    {
        private string _name;

        private static readonly PropertyChangedEventArgs _pcea_name = new PropertyChangedEventArgs("Name");

        public string Name
        {
            get { return _name; }
            set
            {
                // string.Compare treats two nulls as equal, so assigning null over null raises
                // nothing; any other difference, including a difference of case alone, notifies.
                if (string.Compare(_name, value) != 0)
                {
                    _name = value;
                    OnPropertyChanged(_pcea_name);
                }
            }
        }

        public override void ValidateProperties()
        {
        }

        public override void Load(XElement customElement)
        {
        }

        public override void Save(XElement customElement)
        {
        }

        public object Clone()
        {
            LanguageModel langModel = new LanguageModel { Name = this.Name };

            return langModel;
        }
    }
}
