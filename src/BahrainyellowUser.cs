namespace Obsalin
{
    public class BahrainyellowUser
    {
        public BahrainyellowUser data { get; set; }
    }
}
