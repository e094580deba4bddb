/*
 * Drive systems in a robot file, each a DriveDTO subclass. The three wheeled drives each list
 * axles made of wheels. The thruster drive lists thrusters and fins, and the articulated drive
 * lists manipulators. Because the base is abstract, Json.NET can only produce one of these through
 * a converter that reads the type value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EyeSim.Robots.Data
{
    public abstract class DriveDTO
    {
        [JsonProperty("type")]
        public string Type{ get; set; }
    }

    /// <summary>
    /// The Ackermann, differential and omni classes have identical members; only the class, chosen
    /// from the type value, tells them apart.
    /// </summary>
    public sealed class AckermannDriveDTO : DriveDTO
    {
        [JsonProperty("axles")]
        public List<AxleDTO> Axles{ get; set; }
    }

    public sealed class DifferentialDriveDTO : DriveDTO
    {
        [JsonProperty("axles")]
        public List<AxleDTO> Axles{ get; set; }
    }

    public sealed class OmniDriveDTO : DriveDTO
    {
        [JsonProperty("axles")]
        public List<AxleDTO> Axles{ get; set; }
    }

    public sealed class ThrusterDriveDTO : DriveDTO
    {
        [JsonProperty("thrusters")]
        public List<ThrusterDTO> Thrusters{ get; set; }
        [JsonProperty("fins")]
        public List<FinDTO> Fins{ get; set; }
    }

    public sealed class ArticulatedDriveDTO : DriveDTO
    {
        [JsonProperty("manipulators")]
        public List<ManipulatorDTO> Manipulators{ get; set; }
    }

    /// <summary>
    /// An axle has its own Type string, separate from the drive's Type, and is a concrete class, so
    /// no converter is needed to create it.
    /// </summary>
    public sealed class AxleDTO
    {
        [JsonProperty("type")]
        public string Type{ get; set; }
        [JsonProperty("length")]
        public float Length{ get; set; }
        [JsonProperty("position")]
        public Vec3DTO Position{ get; set; }
        [JsonProperty("wheels")]
        public List<WheelDTO> Wheels{ get; set; }
    }

    /// <summary>
    /// All wheel values are plain floats, so any value missing from the JSON reads as 0.
    /// </summary>
    public sealed class WheelDTO
    {
        [JsonProperty("diameter")]
        public float Diameter{ get; set; }

        [JsonProperty("maximumRotationalVelocity")]
        public float MaximumRotationalVelocity{ get; set; }

        [JsonProperty("encoderTicks")]
        public float EncoderTicks{ get; set; }

        [JsonProperty("offset")]
        public float Offset{ get; set; }
    }

    /// <summary>
    /// Thrusters and fins are kept in separate lists, and each entry carries its own id and name.
    /// </summary>
    public sealed class ThrusterDTO
    {
        [JsonProperty("id")]
        public int Id{ get; set; }
        [JsonProperty("name")]
        public string Name{ get; set; }
        [JsonProperty("diameter")]
        public float Diameter{ get; set; }
        [JsonProperty("maximumSpeed")]
        public float MaximumSpeed{ get; set; }
        [JsonProperty("position")]
        public Vec3DTO Position{ get; set; }
        [JsonProperty("rotation")]
        public Vec3DTO Rotation{ get; set; }
    }

    /// <summary>
    /// A fin records its axis as text and its size as a vector, unlike a thruster's diameter.
    /// </summary>
    public sealed class FinDTO
    {
        [JsonProperty("id")]
        public int Id{ get; set; }
        [JsonProperty("name")]
        public string Name{ get; set; }
        [JsonProperty("axis")]
        public string Axis{ get; set; }
        [JsonProperty("maximumAngle")]
        public float MaximumAngle{ get; set; }
        [JsonProperty("size")]
        public Vec3DTO Size{ get; set; }
        [JsonProperty("position")]
        public Vec3DTO Position{ get; set; }
    }
}
