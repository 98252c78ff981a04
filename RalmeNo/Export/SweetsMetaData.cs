using System;
using Autodesk.Revit.DB;

namespace RalmeNo.Export
{
    /// <summary>
    /// Host and plugin details sent along with the project.
    /// </summary>
    public class SweetsMetaData
    {
        public string App { get; set; }

        //Name of the project file
        public string Name { get; set; }

        public string Host { get; set; }

        public string ModelId { get; set; }

        //Revit build version
        public string RevitVersion { get; set; }

        //Revit release
        public string Version { get; set; }

        //plugin source
        public string PluginSource { get; set; }

        //Revit login name
        public string Username{ get; set; }

        public string PluginVersion { get; set; }
    }
}
