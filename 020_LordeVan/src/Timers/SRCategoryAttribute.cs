/*
 * Category attribute whose constructor argument is a resource key, looked up through SR when the
 * category text is needed.
 */
using System;
using System.ComponentModel;

namespace LordeVan.Timers
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : CategoryAttribute
    {
        public SRCategoryAttribute(string category)
            : base(category)
        {
        }

        /// <summary>
        /// The base CategoryAttribute calls this with the key given to the constructor.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return SR.GetString(value);
        }
    }
}
