using System.IO;
using RevitHost;
using RevitStandIn;

namespace RalmeNo.Tests
{
    /// <summary>
    /// A Revit session of the stand-in with the add-in started from its manifest, as Revit starts
    /// it, and the test models.
    /// </summary>
    internal static class Revit
    {
        public static string Model(string name)
        {
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Models", name);
        }

        public static Host Start()
        {
            Script.Reset();
            var host = new Host(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "RalmeNo.addin"));
            host.Start();
            return host;
        }
    }
}
