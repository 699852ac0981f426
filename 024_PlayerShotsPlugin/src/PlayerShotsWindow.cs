/*
 * Places ball images at given positions on a canvas named BallsCanvas and collects period keys
 * from the names of TextBlocks in the loaded XAML. After the base class loads a control,
 * LoadCtrlsInternal refills the period names and finds the canvas, which SetBalls then fills;
 * ResetCtrlsInternal drops the canvas again. Each ball image is registered under an index-based
 * name, so ClearBallsCanvas can find and remove the previous set before new balls are added. The
 * appearance storyboard also serves as a preview that can be started and stopped on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Helpers;

namespace PlayerShotsPlugin
{
    public enum TitleWindowStoryboardTypes
    {
        /// <summary>
        /// Stopped is pinned to 0, so the default value of this enum is Stopped; the other members
        /// follow as 1, 2 and 3.
        /// </summary>
        Stopped = 0,
        AppearanceSb,
        DisappearanceSb,
        IdleSb
    }

    public class PlayerShotsWindow : TitleWindowBase<TitleWindowStoryboardTypes>
    {
        /// <summary>
        /// These instance initializers can use the static storyboard names declared further down,
        /// because static fields are set before any instance is built.
        /// </summary>
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _appearanceSB
            = new StoryboardDesc<TitleWindowStoryboardTypes>(
                                        s_appearanceStoryboard
                                        , TitleWindowStoryboardTypes.AppearanceSb, true);

        readonly StoryboardDesc<TitleWindowStoryboardTypes> _disappearanceSB
         = new StoryboardDesc<TitleWindowStoryboardTypes>(
                                     s_disappearanceStoryboard
                                     , TitleWindowStoryboardTypes.DisappearanceSb, true);

        readonly StoryboardDesc<TitleWindowStoryboardTypes> _idleSB
            = new StoryboardDesc<TitleWindowStoryboardTypes>(
                                        s_idleStoryboard
                                        , TitleWindowStoryboardTypes.IdleSb, true);

        static readonly string s_periodPrefix       = "Period";
        static readonly string s_appearanceStoryboard
                                                   = "AppearanceStoryboard";
        static readonly string s_disappearanceStoryboard
                                                   = "DisappearanceStoryboard";
        static readonly string s_idleStoryboard    = "IdleStoryboard";
        static readonly string s_ballsCanvas       = "BallsCanvas";
        /// <summary>
        /// Composite format filled with the ball's index, giving Ball_0, Ball_1 and so on;
        /// ClearBallsCanvas relies on these names running consecutively from 0.
        /// </summary>
        static readonly string s_ballNameTemplate  = "Ball_{0}";

        Canvas _ballsCanvas;

        readonly List<string> _periodNames = new List<string>();
        /// <summary>
        /// Returns the live list itself, so callers see each refill done by LoadCtrlsInternal.
        /// </summary>
        public IList<string> PeriodNames { get { return _periodNames; } }

        /// <summary>
        /// Replaces the ball images on the canvas with one image per entry in balls, placed at its
        /// Left and Top. An empty list only clears the canvas.
        /// </summary>
        public void SetBalls(List<BallDesc> balls)
        {
            if (balls == null)
                throw new ArgumentNullException("balls");

            // When called off the UI thread, the method queues itself on the control's dispatcher
            // and returns at once, so the work happens later and asynchronously.
            if (!_titleWndCtrl.Dispatcher.CheckAccess())
            {
                _titleWndCtrl.Dispatcher.BeginInvoke(
                    new Action(() => SetBalls(balls)));
                return;
            }

            ClearBallsCanvas();

            for (int i = 0; i < balls.Count; i++)
            {
                var image = new Image();

                Canvas.SetLeft(image, balls[i].Left);
                Canvas.SetTop(image, balls[i].Top);

                SetImageFromFile(image, balls[i].ImageFileName);

                _ballsCanvas.Children.Add(image);

                var name = string.Format(s_ballNameTemplate, i);

                // RegisterName throws if the name is already registered. ClearBallsCanvas removes
                // the images but not their names, so a name left over from an earlier set is
                // unregistered first.
                if (_ballsCanvas.FindName(name) != null)
                    _ballsCanvas.UnregisterName(name);

                _ballsCanvas.RegisterName(name, image);
            }
        }

        public void StartPreviewAnimation()
        {
            // isControllable is true so that StopPreviewAnimation can later stop this storyboard
            // on mainCanvas; SnapshotAndReplace takes over from any animation already running.
            if (_appearanceSB.Sb != null)
                _appearanceSB.Sb.Begin(mainCanvas, HandoffBehavior.SnapshotAndReplace, true);
        }

        public void StopPreviewAnimation()
        {
            if (_appearanceSB.Sb != null)
                _appearanceSB.Sb.Stop(mainCanvas);
        }

        /// <summary>
        /// Collects period keys from TextBlock names of the form Period_key. Example: Period_1st
        /// adds 1st, and Period_A_B adds A_B because only the first underscore splits. MyPeriod_2
        /// is skipped because its first token is not Period. The Contains test is case-sensitive,
        /// while the token comparison ignores case.
        /// </summary>
        void EnumAllPeriodTextBlocks()
        {
            TitleWindowHelper.EnumAllChildElementsOfType<TextBlock>(mainCanvas, (t) =>
            {
                if ((t != null)
                    &&(!String.IsNullOrEmpty(t.Name))
                    && !_restrictedNames.Contains(t.Name)
                    && t.Name.Contains(s_periodPrefix))
                {
                    var tokens = t.Name.Split(new [] { '_' }, 2);

                    if ((tokens.Length == 2) && (0 == String.Compare(tokens[0], s_periodPrefix, true)))
                    {
                        _periodNames.Add(tokens[1]);
                    }
                }

            }
            );
        }

        /// <summary>
        /// Removes Ball_0, Ball_1 and so on in order, and stops at the first index with no
        /// registered Image, so a gap in the numbering ends the sweep. Does nothing after the
        /// canvas has been reset.
        /// </summary>
        void ClearBallsCanvas()
        {
            if (_ballsCanvas == null)
                return;

            int i = 0;

            while (true)
            {
                var ctrl = _ballsCanvas.FindName(string.Format(s_ballNameTemplate, i++)) as Image;

                if (ctrl == null)
                    break;

                _ballsCanvas.Children.Remove(ctrl);
            }
        }

        protected override void LoadCtrlsInternal(UserControl ctrl, List<StoryboardDesc<TitleWindowStoryboardTypes>> storyboards)
        {
            // Cleared first so that loading a control again does not append duplicate period
            // names.
            _periodNames.Clear();

            EnumAllPeriodTextBlocks();

            _ballsCanvas = ctrl.FindName(s_ballsCanvas) as Canvas;

            // A missing canvas aborts loading, since SetBalls would have nowhere to put the
            // images.
            if (_ballsCanvas == null)
                throw new InvalidOperationException(string.Concat("There is no <Canvas x:Name='", s_ballsCanvas, "' /> element."));
        }

        protected override void ResetCtrlsInternal()
        {
            // After a reset, ClearBallsCanvas does nothing until the next load.
            _ballsCanvas = null;
        }

        protected override void CheckXamlInternal(UserControl ctrl, List<AbsentElementDesc> absentElements)
        {
            // Reports the canvas as a required element, together with whether ctrl actually
            // contains it.
            absentElements.Add(new AbsentElementDesc(string.Concat("<Canvas x:Name='", s_ballsCanvas, "' />")
                 , (ctrl.FindName(s_ballsCanvas) as Canvas) != null, true));

        }

        /// <summary>
        /// The frame and storyboard-type hooks below have empty bodies, so the states and indexes
        /// passed in are ignored by this window.
        /// </summary>
        protected override void SetAnimationFramesInternal(StoryboardState<TitleWindowStoryboardTypes>[] sbStates)
        {
        }

        protected override void SetAnimationFrameInternal(int index, StoryboardState<TitleWindowStoryboardTypes> sbState)
        {
        }

        protected override void OnSbTypeChangedInternal(int index)
        {
        }
    }
}
