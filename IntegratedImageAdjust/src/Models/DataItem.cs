/*
 * Plain data holder for one color name, set at construction or afterward.
 */
namespace LorviZa.Models
{
    public class DataItem
    {
        public DataItem()
        {
            
        }

        public string ColorName { get; set; }

        public DataItem(string itemName)
        {
            ColorName = itemName;
        }
    }
}
