/*
 * Plain data holder pairing a name with a URL and a location.
 */
namespace Obsalin
{
    public class DataList
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string Location { get; set; }
    }
}
