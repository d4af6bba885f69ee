namespace LORVIVIO.TechArt.Metadata.Objects
{
    using System.Collections.Generic;

    /// <summary>
    /// The grading configuration file.
    /// </summary>
    public class GradingConfiguration
    {
        public List<GradingConfigurationEntityType> EntityTypes = new List<GradingConfigurationEntityType>();
    }

    public class GradingConfigurationEntityType
    {
        public string Name;
    }

    /// <summary>
    /// The .frame file of a rendered frame.
    /// </summary>
    public class GradingFrameInfo
    {
        public List<GradingFrameInfoEntity> Entities = new List<GradingFrameInfoEntity>();
    }

    public class GradingFrameInfoEntity
    {
        public string ID;
        public List<GradingFrameInfoEntityPart> Parts = new List<GradingFrameInfoEntityPart>();
    }

    public class GradingFrameInfoEntityPart
    {
        public string Name;
        public GradingFrameInfoEntityPartScreenFill ScreenFill;
    }

    /// <summary>
    /// The share of the screen that a part covers.
    /// </summary>
    public class GradingFrameInfoEntityPartScreenFill
    {
        public float Value;
    }

    /// <summary>
    /// The .shot file of a shot.
    /// </summary>
    public class GradingShotInfo
    {
        public List<GradingShotInfoEntity> Entities = new List<GradingShotInfoEntity>();
    }

    public class GradingShotInfoEntity
    {
        public string ID;
        public string Type;
        public List<GradingShotInfoEntityPart> Parts = new List<GradingShotInfoEntityPart>();
    }

    /// <summary>
    /// A part and its flat colour, in lowercase HTML form (#rrggbb).
    /// </summary>
    public class GradingShotInfoEntityPart
    {
        public string Name;
        public string Color;
    }
}
