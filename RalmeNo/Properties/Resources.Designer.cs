using System.Globalization;
using System.Resources;

namespace RalmeNo.Properties
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("RalmeNo.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The end user licence agreement as RTF.
        /// </summary>
        internal static string BELSADEX_Sweets_EULA
        {
            get { return ResourceManager.GetString("BELSADEX_Sweets_EULA", Culture); }
        }
    }
}
