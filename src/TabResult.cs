/*
 * Widths in pixels for five result-grid columns, applied by AddedLead.SetColumnWidths.
 */
namespace Obsalin
{
    public class TabResult
    {
        public int Name { get; set; }
        public int Phone { get; set; }
        public int City { get; set; }
        public int State { get; set; }
        public int Country { get; set; }
    }
}
