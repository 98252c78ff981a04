namespace RalmeNo.Summary.ViewModel
{
    /// <summary>
    /// One area of the model: its name, its area in internal units, the unit it is shown in and
    /// its level.
    /// </summary>
    public class AreaValue
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public string Unit { get; set; }
        public string Level { get; set; }
    }
}
