/*
 * Describes a storyboard step as a step number paired with a storyboard type, with value equality.
 * Two descriptors holding the same pair compare equal and hash alike, so they work as keys or
 * lookup values. The callback interface lets an owner be told, by thread number, when a step's
 * storyboard type is changing and when it reaches its last frame.
 */
using System;

namespace CutoffTablePluginNS
{
    #region class StepStoryboardDesc
    /// <summary>
    /// Настройки анимации группы столбцов
    /// </summary>
    class StepStoryboardDesc : IEquatable<StepStoryboardDesc>
    {
        private int _stepNum;
        public int StepNum { get { return _stepNum; } }
        private CutoffTableWindow.TitleWindowStoryboardTypes _sbType;
        public CutoffTableWindow.TitleWindowStoryboardTypes SbType { get { return _sbType; } }
        public StepStoryboardDesc(int stepNum, CutoffTableWindow.TitleWindowStoryboardTypes sbType)
        {
            _stepNum = stepNum; _sbType = sbType;
        }
        public override bool Equals(object obj)
        {
            StepStoryboardDesc ssd = obj as StepStoryboardDesc;
            // Any object that isn't a StepStoryboardDesc becomes null here and so compares
            // unequal.
            return this.Equals(ssd);
        }
        public override int GetHashCode()
        {
            // Equal pairs give equal hashes, while different pairs can collide under XOR.
            return _stepNum.GetHashCode() ^ _sbType.GetHashCode();
        }
        #region IEquatable Members
        public bool Equals(StepStoryboardDesc other)
        {
            // The null test is a reference comparison because no == operator is defined, so it
            // does not recurse into Equals.
            return other != null && _stepNum == other._stepNum && _sbType == other._sbType;
        }
        #endregion
    }
    #endregion

    #region interface IStoryboardChangingCallback
    interface IStoryboardChangingCallback
    {
        void OnStoryboardTypeChanging(int threadNum, StepStoryboardDesc storyboard);
        void OnStoryboardLastFrame(int threadNum, StepStoryboardDesc storyboard);
    }
    #endregion
}
