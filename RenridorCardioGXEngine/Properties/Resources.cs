/*
 * Lazily creates and caches the ResourceManager that reads the engine's embedded resources by base
 * name from this assembly.
 */
using System.Resources;

namespace Renridor.CardioGX.Engine.Properties
{
    /// <summary>
    /// The engine's embedded resources (Properties/Resources.resx): the database upgrade scripts.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("Renridor.CardioGX.Engine.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }
    }
}
