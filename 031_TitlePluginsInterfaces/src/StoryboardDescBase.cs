using System;
using System.Windows.Media.Animation;

namespace TitlePluginsInterfaces
{
    public class StoryboardDescBase
    {
        public Storyboard Sb { get; set; }
        public TimeSpan SbDuration { get; set; }

        // identifiers of standard storyboards 
        public string Name { get; private set; }            // unique identifier
        /// <summary>
        /// A critical storyboard runs to the end and is not cancelled by another one.
        /// </summary>
        public bool Critical { get; private set; }  // the storyboard must be executed to the end and 
                                                    // not cancelled by another storyboard in case
                                                    // we need to guarantee proper behavior
        public StoryboardDescBase(string name, bool bCritical)
        {
            // Names cannot be null, empty or only whitespace.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Name of the storyboard must not be empty");
            }

            Name = name;
            Critical = bCritical;
        }
    }
}
