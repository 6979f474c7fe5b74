/*
 * Holds a store name, its URL string and an integer index.
 */
namespace EltaLix.Model
{
    public class StoreUrl
    {
        public String StoreName { get; set; }
        public String StoreURL { get; set; }
        public int StoreIndex { get; set; }
    }
}
