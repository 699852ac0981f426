/*
 * Frame output contract with lifecycle calls. PlayFrame receives size, bits per pixel, two byte
 * buffers and a cancellation token.
 */
using System.Threading;

namespace TitlePluginsInterfaces.Interfaces
{
    public interface IPlayer
    {
        void Start();

        void Stop();

        void Close();

        void Pause();

        void Unpause();

        void PlayFrame(uint width, uint height, uint bpp, byte[] pReadyBuffer1, byte[] pReadyBuffer2, CancellationToken ct);
    }
}
