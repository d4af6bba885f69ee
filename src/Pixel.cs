/*
 * Lays out one 32-bit pixel in memory byte order: blue, green, red, alpha.
 */
namespace LORVIVIO.TechArt.Tools.GradingImageProcessor
{
    using System.Drawing.Imaging;

    public struct Pixel
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;
    }
}
