/*
 * Contract for objects that may use a FifoPool: they can be given one, hand one back and release
 * their FIFO.
 */
namespace TitlePluginsInterfaces
{
    public interface IFifoPoolUser
    {
        bool UseFifoPool { get; }

        void SetFifoPool(FifoPool fifoPool);

        void GetFifoPool(out FifoPool fifoPool);

        void ReleaseFifo();
    }
}
