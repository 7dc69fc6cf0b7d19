/*
 * One scraped lead: contact details, source page and save state.
 */
namespace Obsalin
{
    public class Lead
    {
        public string Name { get; set; }
        public string Username { get; set; }
        public string Phone { get; set; }
        public string Phone2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Category { get; set; }
        public string Url { get; set; }
        public string ExtId { get; set; }
        /// <summary>
        /// Below 2, the save timer still has to handle it; the timer then sets it to 2.
        /// </summary>
        public int Progres { get; set; }
    }
}
