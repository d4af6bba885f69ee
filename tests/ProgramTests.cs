/*
 * Tests the grading image processor end to end by invoking its entry point on files in a fresh
 * temporary folder. The constructor writes a frame file, a shot file and a configuration for one
 * Character entity whose parts are body in red, hat in blue and cape in green. Two tests pass bad
 * input and check that the frame file is unchanged. The third writes a TGA image and checks the
 * screen fill recomputed for each part.
 */
namespace LORVIVIO.TechArt.Tools.GradingImageProcessor.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using LORVIVIO.TechArt.Metadata.Objects;
    using LORVIVIO.TechArt.Metadata.Serialization;
    using Xunit;

    /// <summary>
    /// Runs the program through its entry point on files in a temporary folder.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The constructor rewrites these names in place to full paths. Run passes them in this
        /// order: image, frame, shot, configuration.
        /// </summary>
        private readonly string[] args = { "frame.tga", "frame.frame", "frame.shot", "grading.config" };

        /// <summary>
        /// Writes a .frame, .shot and grading configuration of one entity whose parts all start at 0.5.
        /// </summary>
        public ProgramTests()
        {
            // A GUID-named folder per test instance keeps tests from sharing files.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            for (int i = 0; i < args.Length; i++)
                args[i] = Path.Combine(folder, args[i]);
            GradingFrameInfoEntity frameEntity = new GradingFrameInfoEntity { ID = "1" };
            GradingShotInfoEntity shotEntity = new GradingShotInfoEntity { ID = "1", Type = "Character" };
            foreach (string part in new[] { "body#ff0000", "hat#0000ff", "cape#00ff00" })
            {
                // Splitting at '#' gives the part name, and the remainder (for example "#ff0000")
                // becomes the shot colour. Parts therefore appear in the same order in both files.
                string name = part.Split('#')[0];
                frameEntity.Parts.Add(new GradingFrameInfoEntityPart { Name = name, ScreenFill = new GradingFrameInfoEntityPartScreenFill { Value = 0.5f } });
                shotEntity.Parts.Add(new GradingShotInfoEntityPart { Name = name, Color = part.Substring(name.Length) });
            }
            Serializer.Serialize(args[1], new GradingFrameInfo { Entities = { frameEntity } });
            Serializer.Serialize(args[2], new GradingShotInfo { Entities = { shotEntity } });
            Serializer.Serialize(args[3], new GradingConfiguration { EntityTypes = { new GradingConfigurationEntityType { Name = "Character" } } });
        }

        /// <summary>
        /// Runs the program as it is started and returns what it printed.
        /// </summary>
        private static string Run(params string[] args)
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // Wrapping the array in object[] makes Invoke pass it as the entry point's single
            // string[] parameter.
            typeof(GradingFrameInfo).Assembly.EntryPoint.Invoke(null, new object[] { args });
            return output.ToString();
        }

        [Fact]
        public void WrongArgumentCountPrintsUsageAndWritesNothing()
        {
            string frame = File.ReadAllText(args[1]);

            // Only three of the four paths are passed.
            Assert.StartsWith("Incorrect amount of arguments.", Run(args[0], args[1], args[2]));
            Assert.Equal(frame, File.ReadAllText(args[1]));
        }

        [Fact]
        public void MissingFrameImagePrintsMessageAndLeavesFrameFile()
        {
            string frame = File.ReadAllText(args[1]);

            // args[0] was never written, so the image is missing, and any printed message is
            // accepted.
            Assert.NotEmpty(Run(args).Trim());
            Assert.Equal(frame, File.ReadAllText(args[1]));
        }

        [Theory]
        [InlineData(32)]
        [InlineData(24)]
        public void WritesEachPartsShareOfTheFrame(byte bitsPerPixel)
        {
            // An uncompressed 5x2 TGA of six red, three blue and one black pixel.
            List<byte> tga = new List<byte> { 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 5, 0, 2, 0, bitsPerPixel, 0 };
            // The header gives image type 2 (uncompressed true colour), a little-endian width of 5
            // and height of 2, and the bit depth. Each pixel follows as blue, green, red, then
            // alpha.
            for (int i = 0; i < 10; i++)
            {
                tga.AddRange(new byte[] { (byte)(i >= 6 && i < 9 ? 255 : 0), 0, (byte)(i < 6 ? 255 : 0), 255 });
                // At 24 bits the alpha byte is dropped, leaving three bytes per pixel.
                if (bitsPerPixel == 24)
                    tga.RemoveAt(tga.Count - 1);
            }
            File.WriteAllBytes(args[0], tga.ToArray());

            Run(args);

            List<GradingFrameInfoEntityPart> parts = Serializer.Deserialize<GradingFrameInfo>(args[1]).Entities[0].Parts;
            // Six of the ten pixels match body's #ff0000, giving 0.6; comparing to five decimals
            // absorbs float rounding.
            Assert.Equal(0.6, parts[0].ScreenFill.Value, 5);
            Assert.Equal(0.3, parts[1].ScreenFill.Value, 5);
            // No pixel is green, so the constructor's 0.5 must have been replaced by 0.
            Assert.Equal(0, parts[2].ScreenFill.Value);
        }
    }
}
