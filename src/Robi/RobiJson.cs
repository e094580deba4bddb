/*
 * Holds the Json.NET settings for reading robot description data and the converters that pick a
 * concrete DTO class for polymorphic drive, sensor, joint and collider entries. Each converter
 * loads the entry into a JObject, reads its "type" string, creates the matching subclass and lets
 * the serializer fill it; writing falls back to the default serializer.
 */
using System;

using EyeSim.Robots.Data;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EyeSim.Robi
{
    /// <summary>
    /// Shared JSON settings
    /// </summary>
    public static class RobiJson
    {
        /// <summary>
        /// Unknown JSON members make deserialization throw instead of being skipped, and null
        /// values are included instead of omitted. Registering the four converters here lets any
        /// DriveDTO, SensorDTO, JointDTO or ColliderDTO property or list be read as its subclass.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new()
        {
            MissingMemberHandling = MissingMemberHandling.Error,
            NullValueHandling = NullValueHandling.Include,
            Converters =
            {
                new DriveDTOConverter(), new SensorDTOConverter(), new JointDTOConverter(), new ColliderDTOConverter()
            }
        };
    }

    public sealed class DriveDTOConverter : JsonConverter<DriveDTO>
    {
        public override DriveDTO ReadJson(JsonReader reader, Type objectType,
            DriveDTO existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            // Loading the whole object first lets "type" appear anywhere among the keys; a missing
            // key gives null and reaches the throwing default branch.
            var obj = JObject.Load(reader);
            string type = obj["type"]?.Value<string>();

            // "articulated" and "manipulator" both produce ArticulatedDriveDTO; any other value,
            // including a missing one, throws with that value in the message.
            DriveDTO target = type switch
            {
                "ackermann" => new AckermannDriveDTO(),
                "differential" => new DifferentialDriveDTO(),
                "omni" => new OmniDriveDTO(),
                "thruster" => new ThrusterDriveDTO(),
                "articulated" => new ArticulatedDriveDTO(),
                "manipulator" => new ArticulatedDriveDTO(),
                _ => throw new JsonSerializationException($"Unknown drive type '{type}'.")
            };

            // Populate fills the existing instance member by member, so this converter is not
            // called again for the same object. The "type" key is read as a member too, so under
            // MissingMemberHandling.Error each subclass needs a member for it.
            serializer.Populate(obj.CreateReader(), target);
            return target;
        }

        // Writing takes the default path, which writes the concrete type and its "type" member.
        public override bool CanWrite => false;

        /// <summary>
        /// Not called while CanWrite is false.
        /// </summary>
        public override void WriteJson(JsonWriter writer, DriveDTO value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }

    public sealed class SensorDTOConverter : JsonConverter<SensorDTO>
    {
        public override SensorDTO ReadJson(JsonReader reader, Type objectType,
            SensorDTO existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Same dispatch as the drive converter: a null token gives null, and an unknown or
            // missing type throws.
            if (reader.TokenType == JsonToken.Null) return null;
            var obj = JObject.Load(reader);
            string type = obj["type"]?.Value<string>();

            SensorDTO target = type switch
            {
                "camera" => new CameraSensorDTO(),
                "psd" => new PsdSensorDTO(),
                "lidar" => new LidarSensorDTO(),
                _ => throw new JsonSerializationException($"Unknown sensor type '{type}'.")
            };

            serializer.Populate(obj.CreateReader(), target);
            return target;
        }

        /// <summary>
        /// Reading only; Json.NET writes sensors with its default contract.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, SensorDTO value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }

    public sealed class JointDTOConverter : JsonConverter<JointDTO>
    {
        public override JointDTO ReadJson(JsonReader reader, Type objectType,
            JointDTO existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var obj = JObject.Load(reader);
            string type = obj["type"]?.Value<string>();

            // Joints accept only "revolute" and "prismatic".
            JointDTO target = type switch
            {
                "revolute" => new RevoluteJointDTO(),
                "prismatic" => new PrismaticJointDTO(),
                _ => throw new JsonSerializationException($"Unknown joint type '{type}'.")
            };

            serializer.Populate(obj.CreateReader(), target);
            return target;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, JointDTO value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }

    public sealed class ColliderDTOConverter : JsonConverter<ColliderDTO>
    {
        public override ColliderDTO ReadJson(JsonReader reader, Type objectType,
            ColliderDTO existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var obj = JObject.Load(reader);
            string type = obj["type"]?.Value<string>();

            // Colliders accept only box, sphere and capsule shapes.
            ColliderDTO target = type switch
            {
                "box" => new BoxColliderDTO(),
                "sphere" => new SphereColliderDTO(),
                "capsule" => new CapsuleColliderDTO(),
                _ => throw new JsonSerializationException($"Unknown collider type '{type}'.")
            };

            serializer.Populate(obj.CreateReader(), target);
            return target;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, ColliderDTO value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
