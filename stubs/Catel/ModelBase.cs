// Stand-in for Catel's data model base (Catel.Data.ModelBase, PropertyData): registered properties with
// their defaults, read with GetValue and written with SetValue, as 030's models use them.
using System;
using System.Collections.Generic;

namespace Catel.Data
{
    public class PropertyData
    {
        internal PropertyData(string name, Type type, object defaultValue)
        {
            Name = name;
            Type = type;
            DefaultValue = defaultValue;
        }

        public string Name { get; }

        public Type Type { get; }

        public object DefaultValue { get; }
    }

    public abstract class ModelBase
    {
        readonly Dictionary<PropertyData, object> _values = new Dictionary<PropertyData, object>();

        protected static PropertyData RegisterProperty<T>(string name, Type type, T defaultValue)
        {
            return new PropertyData(name, type, defaultValue);
        }

        protected T GetValue<T>(PropertyData property)
        {
            lock (_values)
            {
                return (T)(_values.TryGetValue(property, out object value) ? value : property.DefaultValue);
            }
        }

        protected void SetValue(PropertyData property, object value)
        {
            lock (_values)
            {
                _values[property] = value;
            }
        }
    }
}
