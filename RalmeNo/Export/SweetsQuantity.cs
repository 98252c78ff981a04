/*
 * Holds a unit label and a value that every set rounds to four decimal places.
 */
using System;

namespace RalmeNo.Export
{
    public class SweetsQuantity
    {
        public string Unit { get; set; }

        private double _value;
        public double Value
        {
            get { return _value; }
            set { _value = Math.Round(value, 4); }
        }
    }
}
