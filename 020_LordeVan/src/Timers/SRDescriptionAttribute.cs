/*
 * Description attribute whose constructor argument is a resource key. The key is swapped for its
 * localized text the first time Description is read.
 */
using System;
using System.ComponentModel;

namespace LordeVan.Timers
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        private bool replaced = false;

        public SRDescriptionAttribute(string description) : base(description)
        {
        }

        public override string Description
        {
            get
            {
                // After the first read, DescriptionValue holds the looked-up text, so later reads
                // skip the lookup. A missing key leaves the description null.
                if (!replaced)
                {
                    replaced = true;
                    DescriptionValue = SR.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }
}
