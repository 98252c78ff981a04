/*
 * A plain container bundles the product, room, metadata and project lists for export and holds no
 * logic of its own.
 */
using System.Collections.Generic;

namespace RalmeNo.Export
{
    public class ExportData
    {
        public IList<NonSweetsProduct> NonSweetProducts { get; set; }
        public IList<SweetsProduct> Products { get; set; }
        public IList<SweetsRoom> Rooms { get; set; }
        public SweetsMetaData Meta { get; set; }

        public SweetsProjectData ProjectData { get; set; }

    }
}
