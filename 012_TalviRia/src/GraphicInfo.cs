/*
 * Describes one graphics adapter by product name, video memory and resolution, all text fixed at
 * construction.
 */
namespace TalviRia
{
    public class GraphicInfo
    {
        public GraphicInfo(string productName, string vram, string resolution)
        {
            this.ProductName = productName;
            this.Vram = vram;
            this.Resolution = resolution;
        }

        public string ProductName { get; private set; }
        public string Vram { get; private set; }
        public string Resolution { get; private set; }
    }
}
