using Catel.Data;

namespace SLSportTitler.Models
{
    /// <summary>
    /// The titler's options: the number of frame buffers in each plugin's FIFO.
    /// </summary>
    class OptionsModel : ModelBase
    {
        static readonly int s_fifoSizeDefault = 15;

        public static readonly PropertyData FifoSizeProperty = RegisterProperty<int>(nameof(FifoSize),
            typeof(int), s_fifoSizeDefault);
        public int FifoSize
        {
            get { return GetValue<int>(FifoSizeProperty); }
            set { SetValue(FifoSizeProperty, value); }
        }
    }
}
