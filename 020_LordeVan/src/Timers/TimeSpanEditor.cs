/*
 * Edits a TimeSpan property in the grid through an up-down time picker, mapping the span to a time
 * of day on today's date and back again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace LordeVan.Timers
{
    internal class TimeSpanEditor : UITypeEditor
    {
        public TimeSpanEditor()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal; 
        }

        public override object EditValue(
              ITypeDescriptorContext context,
              IServiceProvider provider,
              object value)
        {

            // Values that are not a TimeSpan are handed back unchanged, and no picker is shown.
            if (!(value is TimeSpan))
                return value;

            IWindowsFormsEditorService edSvc =
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (edSvc != null)
            {
                DateTimePicker timeUpDown = new DateTimePicker();
                timeUpDown.Format = DateTimePickerFormat.Time;
                timeUpDown.ShowUpDown = true;
                // The span is added to today's midnight, so 01:30:00 shows as 01:30 today.
                timeUpDown.Value = DateTime.Today.Add((TimeSpan)value);

                // DropDownControl blocks until the user closes the picker, so the next line reads
                // the edited value.
                edSvc.DropDownControl(timeUpDown);

                // TimeOfDay turns the picker's date and time back into a span from midnight, so
                // the result is always under one day.
                return timeUpDown.Value.TimeOfDay;
            }
            return value;
        }
    }
}
