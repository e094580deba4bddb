/*
 * Robot arms used by articulated drives. Each manipulator has a pose, an ordered list of segments
 * and an optional gripper, and each segment carries a joint. The joint's type is abstract, so a
 * converter must resolve it to the revolute or prismatic subclass from its type value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EyeSim.Robots.Data
{
    public sealed class ManipulatorDTO
    {
        [JsonProperty("id")]
        public int Id{ get; set; }
        [JsonProperty("name")]
        public string Name{ get; set; }
        [JsonProperty("position")]
        public Vec3DTO Position{ get; set; }
        [JsonProperty("rotation")]
        public Vec3DTO Rotation{ get; set; }
        [JsonProperty("segments")]
        public List<ManipulatorSegmentDTO> Segments{ get; set; }
        [JsonProperty("gripper")]
        public ManipulatorGripperDTO Gripper{ get; set; }
    }

    /// <summary>
    /// Each segment holds its own joint, so a manipulator has as many joints as it has segments.
    /// </summary>
    public sealed class ManipulatorSegmentDTO
    {
        [JsonProperty("name")]
        public string Name{ get; set; }
        [JsonProperty("length")]
        public float Length{ get; set; }
        [JsonProperty("radius")]
        public float Radius{ get; set; }
        [JsonProperty("rotation")]
        public Vec3DTO Rotation{ get; set; }
        [JsonProperty("joint")]
        public JointDTO Joint{ get; set; }
    }

    /// <summary>
    /// Abstract, so Json.NET cannot create it without a converter keyed on Type.
    /// </summary>
    public abstract class JointDTO
    {
        [JsonProperty("type")]
        public string Type{ get; set; }
    }

    /// <summary>
    /// Revolute limits are angle vectors, one component per axis.
    /// </summary>
    public sealed class RevoluteJointDTO : JointDTO
    {
        [JsonProperty("initialAngles")]
        public Vec3DTO InitialAngles{ get; set; }
        [JsonProperty("minAngles")]
        public Vec3DTO MinAngles{ get; set; }
        [JsonProperty("maxAngles")]
        public Vec3DTO MaxAngles{ get; set; }
    }

    /// <summary>
    /// Prismatic limits are single extension values instead of vectors.
    /// </summary>
    public sealed class PrismaticJointDTO : JointDTO
    {
        [JsonProperty("initialExtension")]
        public float InitialExtension{ get; set; }
        [JsonProperty("minExtension")]
        public float MinExtension{ get; set; }
        [JsonProperty("maxExtension")]
        public float MaxExtension{ get; set; }
    }

    public sealed class ManipulatorGripperDTO
    {
        [JsonProperty("id")]
        public int Id{ get; set; }
        [JsonProperty("type")]
        public string Type{ get; set; }
        [JsonProperty("name")]
        public string Name{ get; set; }
        /// <summary>
        /// A gripper camera uses the same fields as a camera sensor, including id, name, pose and
        /// image size.
        /// </summary>
        [JsonProperty("camera")]
        public CameraSensorDTO Camera{ get; set; }
    }
}
