using System;

namespace Renridor.CardioGX.UI.Controls.DeviceStartup
{
    /// <summary>
    /// Names the localized description of an enum value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AssocLocalizedDescriptionAttribute : Attribute
    {
        public AssocLocalizedDescriptionAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; private set; }
    }
}
