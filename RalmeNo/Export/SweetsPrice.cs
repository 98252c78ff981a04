/*
 * A price as a number together with its currency code, such as "USD".
 */
using Autodesk.Revit.DB;

namespace RalmeNo.Export
{
    public class SweetsPrice
    {
        public double Value { get; set; }

        public string Currency { get; set; }
    }
}
