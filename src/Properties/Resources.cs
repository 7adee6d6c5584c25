/*
 * Gives the assembly's lookup of the MOD.Properties.Resources strings through one shared manager,
 * created once with the class.
 */
using System.Resources;

namespace MOD.Properties
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("MOD.Properties.Resources", typeof(Resources).Assembly);

        internal static ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }
    }
}
