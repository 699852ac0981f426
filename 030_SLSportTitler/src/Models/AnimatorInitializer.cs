/*
 * Hands animators the shared FIFO pool and the FIFO size from the options when they are set up,
 * and tears them down again; a null animator is skipped in both cases.
 */
using SLSportTitler.Players;
using System.Runtime.Remoting.Messaging;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Interfaces;

namespace SLSportTitler.Models
{
    class AnimatorInitializer
    {
        readonly FifoPool _fifoPool;
        readonly OptionsModel _optionsModel;

        public AnimatorInitializer(FifoPool fifoPool, OptionsModel optionsModel)
        {
            Catel.Argument.IsNotNull(() => fifoPool);
            Catel.Argument.IsNotNull(() => optionsModel);

            _fifoPool = fifoPool;
            _optionsModel = optionsModel;
        }

        /// <summary>
        /// The FIFO size is read from the options on each call, and processorsNum is passed through
        /// unchanged.
        /// </summary>
        public void InitializeAnimator(IAnimator animator, int processorsNum)
        {
            // если аниматор существует
            animator?.Initialize(processorsNum, _optionsModel.FifoSize, _fifoPool);
        }

        public void DeinitializeAniamtor(IAnimator animator)
        {
            animator?.Deinitialize();
        }
    }
}
