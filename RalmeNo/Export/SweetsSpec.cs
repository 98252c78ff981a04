/*
 * Spec containers: SweetsSpec holds price and quantity, NonSweetsSpec quantity only.
 */
namespace RalmeNo.Export
{
    public class SweetsSpec
    {
        public SweetsPrice Price { get; set; }
        public SweetsQuantity Quantity { get; set; }
    }

    public class NonSweetsSpec
    {
        public SweetsQuantity Quantity { get; set; }
        
    }
}
