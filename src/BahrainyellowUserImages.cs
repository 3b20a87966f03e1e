/*
 * Plain data holder for one image record: its URL, numeric and external ids, and pixel height.
 */
namespace Obsalin
{
    public class BahrainyellowUserImages
    {
        public string Url { get; set; }
        public long Id { get; set; }
        public string external_id { get; set; }
        public int height { get; set; }
    }
}
