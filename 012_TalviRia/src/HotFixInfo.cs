/*
 * Pairs an installed update's identifier with its description, both fixed at construction.
 */
namespace TalviRia
{
    public class HotFixInfo
    {
        public HotFixInfo(string hotFixId, string description)
        {
            this.HotFixId = hotFixId;
            this.Description = description;
        }

        public string HotFixId { get; private set; }
        public string Description { get; private set; }
    }
}
