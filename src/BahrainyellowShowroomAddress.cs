/*
 * Plain data holder for a postal address and its map position, with no logic or checks of its own.
 */
namespace Obsalin
{
    public class BahrainyellowShowroomAddress
    {
        public string Pincode { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string locality { get; set; }
        public string City { get; set; }
        public string state { get; set; }
        /// <summary>
        /// Latitude and longitude are kept as strings, so nothing here parses or range-checks them.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
    }
}
