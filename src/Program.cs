/*
 * Decodes a TGA frame and counts how many pixels share each exact RGB colour, keyed as a lowercase
 * "#rrggbb" string. For every entity in the frame file, it finds the entity with the same ID in
 * the shot file. For each of that entity's parts, it takes the part's colour from the shot entry
 * with the same name and stores the share of the image area covered by that colour as the part's
 * ScreenFill. The frame file is then written back to its own path. Any exception prints its
 * message and sets exit code 1.
 */
namespace LORVIVIO.TechArt.Tools.GradingImageProcessor
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Runtime.InteropServices;
    using LORVIVIO.TechArt.Metadata.Objects;
    using LORVIVIO.TechArt.Metadata.Serialization;

    class Program
    {
        static unsafe void Main(string[] args)
        {
            try
            {
                // Exactly four paths are required, in the order listed below; any other count
                // prints usage and exits without an error code.
                if (args.Count() != 4)
                {
                    Console.WriteLine("Incorrect amount of arguments.");
                    Console.WriteLine("Argument 1 = Frame .tga file path");
                    Console.WriteLine("Argument 2 = Frame .frame file path");
                    Console.WriteLine("Argument 3 = Shot info file .shot file path");
                    Console.WriteLine("Argument 4 = Grading configuration file path");
                    return;
                }

                string tgaFilePath = args[0];
                string frameInfoFilePath = args[1];
                string shotInfoFilePath = args[2];
                string gradingConfigFilePath = args[3];

                // GDI+ has no TGA decoder: Pfim decodes the frame and its bytes are copied into a Bitmap.
                Pfim.IImage tgaImage = Pfim.Pfim.FromFile(tgaFilePath);
                // Only Rgba32 data maps to 32bpp; every other Pfim format is treated as 24-bit
                // RGB.
                PixelFormat tgaPixelFormat = tgaImage.Format == Pfim.ImageFormat.Rgba32 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
                Bitmap image = new Bitmap(tgaImage.Width, tgaImage.Height, tgaPixelFormat);
                BitmapData tgaBitmapData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, tgaPixelFormat);
                Marshal.Copy(tgaImage.Data, 0, tgaBitmapData.Scan0, tgaImage.DataLen);
                image.UnlockBits(tgaBitmapData);

                // Locking as 32bpp ARGB makes GDI+ hand back four bytes per pixel even for a 24bpp
                // bitmap, which is what the Pixel layout expects.
                BitmapData bitmapData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                Pixel* pixel = (Pixel*)bitmapData.Scan0.ToPointer();

                // A 32bpp buffer has a stride of exactly width times four bytes, so the pixels can
                // be walked as one contiguous run with no row padding.
                int pixelCount = image.Width * image.Height;
                Dictionary<String, int> uniqueCounts = new Dictionary<string, int>();
                for (int i = 0; i < pixelCount; i++, pixel++)
                {
                    // Alpha is dropped, so pixels that differ only in alpha share a key; for
                    // example R=255, G=0, B=128 becomes "#ff0080".
                    string uniqueKey = ColorTranslator.ToHtml(Color.FromArgb(pixel->R, pixel->G, pixel->B)).ToLower();

                    if (!uniqueCounts.ContainsKey(uniqueKey))
                        uniqueCounts[uniqueKey] = 0;

                    uniqueCounts[uniqueKey]++;
                }

                image.UnlockBits(bitmapData);

                GradingConfiguration configFile = Serializer.Deserialize<GradingConfiguration>(gradingConfigFilePath);
                GradingFrameInfo frameInfoFile = Serializer.Deserialize<GradingFrameInfo>(frameInfoFilePath);
                GradingShotInfo shotInfoFile = Serializer.Deserialize<GradingShotInfo>(shotInfoFilePath);

                // Float avoids integer division: 500 matching pixels in a 100x100 frame give 500 /
                // 10000 = 0.05.
                float area = (float)image.Width * image.Height;

                foreach (GradingFrameInfoEntity frameInfoEntity in frameInfoFile.Entities)
                {
                    GradingShotInfoEntity shotInfoEntity = shotInfoFile.Entities.FirstOrDefault(sEntity => sEntity.ID == frameInfoEntity.ID);

                    GradingConfigurationEntityType entityConfig = configFile.EntityTypes.FirstOrDefault(oType => oType.Name == shotInfoEntity.Type);

                    foreach (GradingFrameInfoEntityPart part in frameInfoEntity.Parts)
                    {
                        GradingShotInfoEntityPart shotInfoEntityPart = shotInfoEntity.Parts.FirstOrDefault(sEntityPart => sEntityPart.Name == part.Name);

                        // The shot colour must match the lowercase hex form exactly; a colour
                        // absent from the frame yields a fill of 0.
                        if (uniqueCounts.ContainsKey(shotInfoEntityPart.Color))
                            part.ScreenFill.Value = uniqueCounts[shotInfoEntityPart.Color] / area;
                        else
                            part.ScreenFill.Value = 0;
                    }
                }

                // Overwrites the input frame file in place with the updated ScreenFill values.
                Serializer.Serialize<GradingFrameInfo>(frameInfoFilePath, frameInfoFile);

                image.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Environment.ExitCode = 1;
                System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
