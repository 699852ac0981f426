/*
 * String converter that reports a standard value list and marks it as exclusive, so the grid
 * offers only listed values.
 */
using System.ComponentModel;
using System.Windows.Forms;


namespace LordeVan.Timers
{
    internal class TimeSpanTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }

}
