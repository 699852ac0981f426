/*
 * Drives a table template's WPF storyboards in two ways: freely for preview and step playback, or
 * frame by frame from an externally supplied frame number. CheckXamlInternal validates a template
 * file. LoadCtrlsInternal pulls the canvas and the four storyboards, with their durations, from a
 * loaded control, and ResetCtrlsInternal drops the storyboard references. SetAnimationFrame keeps
 * the current storyboard, its descriptor and its frame number as shared state. When the descriptor
 * changes, it plays the old storyboard out to its final frame, notifies the callback and begins
 * the new storyboard paused; it then seeks to the requested frame and reports when that is the
 * last frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using TitlePluginsInterfaces;

namespace CutoffTablePluginNS
{
    /// <summary>
    /// Класс TitleWindow шаблона прорисовки
    /// </summary>
    class CutoffTableWindow : TableWindowBase
    {
        #region TableStoryboards
        /// <summary>
        /// Names under which the four storyboards are checked in, and loaded from, the template
        /// control.
        /// </summary>
        public static readonly string s_appearanceStoryboard = "AppearanceStoryboard";
        public static readonly string s_disappearanceStoryboard = "DisappearanceStoryboard";
        public static readonly string s_idleStoryboard = "IdleStoryboard";
        public static readonly string s_stepStoryboard = "StepStoryboard";

        /// <summary>
        /// Длительность анимации исчезания таблицы
        /// </summary>
        public TimeSpan DisappearanceSbDuration => _disappearanceSbDuration;

        /// <summary>
        /// Длительность анимации появления таблицы
        /// </summary>
        public TimeSpan AppearanceSbDuration => _appearanceSbDuration;

        /// <summary>
        /// Длительность фоновой анимации таблицы
        /// </summary>
        public TimeSpan IdleSbDuration => _idleSbDuration;

        /// <summary>
        /// Длительность анимации шага таблицы
        /// </summary>
        public TimeSpan StepSbDuration => _stepSbDuration;

        /// <summary>
        /// Filled by LoadCtrlsInternal together with the storyboards; GetStoryboardDuration returns
        /// them, and they set each storyboard's last frame number.
        /// </summary>
        private TimeSpan _disappearanceSbDuration;
        private TimeSpan _appearanceSbDuration;
        private TimeSpan _idleSbDuration;
        private TimeSpan _stepSbDuration;
        #endregion TableStoryboards

        public Storyboard appearanceSB;
        Storyboard disappearanceSB;
        Storyboard idleSB;
        Storyboard stepSb;
        /// <summary>
        /// Frame-driven playback state: the storyboard being sought, the last frame requested and
        /// the descriptor it belongs to. _currSbDesc starts as the plugin's stopped descriptor, so
        /// the first SetAnimationFrame call with any other descriptor goes through the change path.
        /// </summary>
        private Storyboard _currSB = null;
        private int _currSBFrame = 0;
        private StepStoryboardDesc _currSbDesc = CutoffTablePlugin.s_stoppedSb;
        /// <summary>
        /// Receives the type-change and last-frame notifications, each tagged with
        /// _windowThreadNum.
        /// </summary>
        private IStoryboardChangingCallback _sbChangingCallback;
        private int _windowThreadNum;

        public CutoffTableWindow(int windownThreadNum, IStoryboardChangingCallback sbChangingCallback)
        {
            // Zero is accepted; only negative numbers are rejected.
            if (windownThreadNum < 0)
                throw new IndexOutOfRangeException("Window thread number must be above zero");
            if (sbChangingCallback == null)
                throw new ArgumentNullException(nameof(sbChangingCallback));

            _windowThreadNum = windownThreadNum;
            _sbChangingCallback = sbChangingCallback;
        }

        /// <summary>
        /// Анимация просмотра таблицы
        /// </summary>
        public void StartPreviewAnimation()
        {
            // Begun as controllable so that the Stop call in StopPreviewAnimation can halt it; a
            // null storyboard turns both calls into no-ops.
            appearanceSB?.Begin(mainCanvas, true);
        }

        /// <summary>
        /// Анимация просмотра таблицы
        /// </summary>
        public void StopPreviewAnimation()
        {
            appearanceSB?.Stop(mainCanvas);
        }

        /// <summary>
        /// начать анимацию следующего шага
        /// </summary>
        public void StartNextStepAnimation()
        {
            // Plays the step storyboard freely, outside the frame-seeking path used by
            // SetAnimationFrame.
            stepSb?.Begin(mainCanvas);
        }

        public TimeSpan GetStoryboardDuration(TitleWindowStoryboardTypes sbType)
        {
            switch (sbType)
            {
                // Stopped shares the appearance duration, so a stopped descriptor still gets a
                // last frame computed from it; any unlisted value yields TimeSpan.Zero, which
                // makes frame 0 the last frame.
                case TitleWindowStoryboardTypes.Stopped:
                case TitleWindowStoryboardTypes.AppearanceSb:
                    return _appearanceSbDuration;

                case TitleWindowStoryboardTypes.DisappearanceSb:
                    return _disappearanceSbDuration;

                case TitleWindowStoryboardTypes.StepSb:
                    return _stepSbDuration;

                case TitleWindowStoryboardTypes.IdleSb:
                    return _idleSbDuration;

                default: return default;
            }
        }

        public void SetAnimationFrame(StepStoryboardDesc storyboard, int frameNum)
        {
            // Equals decides whether this is a new storyboard; a repeated descriptor skips the
            // switch and only seeks to the new frame.
            if (!_currSbDesc.Equals(storyboard)) // new storyboard
            {
                // The outgoing storyboard is finished and reported before the callback hears of
                // the new descriptor and before _currSbDesc is overwritten, because
                // OnSbTypeChanged reads _currSbDesc and _currSB.
                OnSbTypeChanged();
                _sbChangingCallback.OnStoryboardTypeChanging(_windowThreadNum, storyboard);

                _currSbDesc = storyboard;
                switch (storyboard.SbType)
                {
                case TitleWindowStoryboardTypes.DisappearanceSb:
                    _currSB = disappearanceSB;
                    break;

                case TitleWindowStoryboardTypes.AppearanceSb:
                    _currSB = appearanceSB;
                    break;

                case TitleWindowStoryboardTypes.IdleSb:
                    _currSB = idleSB;
                    break;

                case TitleWindowStoryboardTypes.StepSb:
                    _currSB = stepSb;
                    break;

                case TitleWindowStoryboardTypes.Stopped:
                    _currSB = null;
                    break;
                }

                // Begun as controllable and paused at once, so its clock does not advance on its
                // own and only the seeks below set its position.
                if (_currSB != null)
                {
                    _currSB.Begin(mainCanvas, true);
                    _currSB.Pause(mainCanvas);
                }
            }

            // The last frame is the duration divided by the frame length, truncated: for example,
            // 1000 ms with a 40 ms frame would give 25. Only an exact match reports the last
            // frame, so a caller that jumps past it gets no report.
            var maxFrameTime = GetStoryboardDuration(storyboard.SbType);
            var maxFrame = (int)(maxFrameTime.TotalMilliseconds / Constants.s_frameDuration);
            if (frameNum == maxFrame)
                _sbChangingCallback.OnStoryboardLastFrame(_windowThreadNum, storyboard);

            // Every frame time from 0 up to frameNum is sought in order rather than jumping
            // straight to frameNum, so the work grows with the frame number and is repeated on
            // every call.
            _currSBFrame = frameNum;
            if (_currSB != null)
                for (int i = 0; i <= _currSBFrame; i++)
                    _currSB.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(i * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
        }

        /// <summary>
        /// Finishes the outgoing storyboard. It reports that storyboard's last frame, seeks forward
        /// through each remaining frame from the last requested one up to its final frame, then
        /// stops it. On the first change the outgoing descriptor is the stopped one and _currSB is
        /// null, so only the report happens.
        /// </summary>
        private void OnSbTypeChanged()
        {
            _sbChangingCallback.OnStoryboardLastFrame(_windowThreadNum, _currSbDesc);

            if (_currSB != null)
            {
                var maxFrameTime = GetStoryboardDuration(_currSbDesc.SbType);
                var maxFrame = (int)(maxFrameTime.TotalMilliseconds / Constants.s_frameDuration);
                for (int i = _currSBFrame; i <= maxFrame; i++)
                    _currSB.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(i * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);

                _currSB.Stop();
            }
        }

        /// <summary>
        /// Тип возможного состояния анимации
        /// </summary>
        public enum TitleWindowAnimationState { Stopped, Appearance, Disappearance, Step, Idle }

        /// <summary>
        /// Тип возможной анимации
        /// </summary>
        public enum TitleWindowStoryboardTypes { Stopped, DisappearanceSb, AppearanceSb, StepSb, IdleSb }

        /// <summary>
        /// Reports each required element as present or absent, then derives the state from that
        /// list. The state stays Error if the file does not load as a UserControl.
        /// </summary>
        protected override void CheckXamlInternal(string fileName, List<AbsentElementDesc> absentElements, out PluginState state)
        {
            // Assigned first because an out parameter must be set before the early return below.
            state = PluginState.Error;
            absentElements.Clear();

            using (StreamReader reader = new StreamReader(fileName))
            {
                ParserContext context = new ParserContext();
                // BaseUri is the file's folder with a trailing backslash, so relative references
                // inside the XAML resolve against that folder.
                context.BaseUri = new Uri(Path.GetDirectoryName(fileName) + "\\");
                UserControl ctrl = XamlReader.Load(reader.BaseStream, context) as UserControl;
                if (ctrl == null)
                {
                    state = PluginState.Error;
                    return;
                }

                // check controls
                // Main display
                absentElements.Add(new AbsentElementDesc("<Canvas x:Name='" + s_mainCanvas + "' />",
                    ctrl.FindName(s_mainCanvas) is Canvas, true));

                // check storyboards
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_appearanceStoryboard, absentElements, true);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_disappearanceStoryboard, absentElements, true);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_idleStoryboard, absentElements, true);
                // The step storyboard is checked with false as the last argument, unlike the other
                // three storyboards.
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_stepStoryboard, absentElements, false);

                // The state is derived only from the collected list, so every check must be added
                // before this call.
                TitleWindowHelper.GetPluginState(absentElements, out state);
            }
        }

        protected override void FillRestrictedNames()
        {

        }

        protected override void LoadCtrlsInternal(UserControl ctrl)
        {
            if (ctrl == null)
                throw new NotSupportedException();

            // load controls
            mainCanvas = ctrl.FindName(s_mainCanvas) as Canvas;
            // Every Begin, Pause, Seek and Stop call in this class is given mainCanvas, so a
            // missing canvas stops loading here.
            if (mainCanvas == null)
                throw new InvalidOperationException("There is no <Canvas x:Name='" + s_mainCanvas + "' /> element.");

            LoadCellPlaces(ctrl);

            // load storyboards
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_appearanceStoryboard, out appearanceSB, out _appearanceSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_disappearanceStoryboard, out disappearanceSB, out _disappearanceSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_idleStoryboard, out idleSB, out _idleSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_stepStoryboard, out stepSb, out _stepSbDuration);
        }

        protected override void ResetCtrlsInternal()
        {
            // clear controls links
            appearanceSB = null;
            disappearanceSB = null;
            idleSB = null;
            stepSb = null;
        }
    }
}
