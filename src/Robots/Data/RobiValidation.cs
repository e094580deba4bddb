/*
 * Holds the result type for schema validation and a generic Json.NET converter that picks a
 * concrete subclass at read time. PolymorphicConverter loads the whole JSON object and reads the
 * configured type property. It maps that string to a Type through the supplied resolver, creates
 * an instance and fills it from the same JSON. This is how the abstract collider, drive, sensor
 * and joint members of the robot DTOs can be deserialized.
 */
using EyeSim.Robi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace EyeSim.Robots.Data
{
    public sealed class RobiValidationResult
    {
        public bool IsValid { get; }
        public IReadOnlyList<string> Errors { get; }

        public RobiValidationResult(bool isValid, IReadOnlyList<string> errors)
        {
            IsValid = isValid;
            Errors = errors;
        }
    }

    public static class RobiSchemaValidator
    {
        public static RobiValidationResult Validate(string robiJsonText, string robiSchemaText, string commonSchemaText)
        {
            throw new NotImplementedException("Robi schema validation is not implemented yet.");
        }
    }

    // Choose the concrete Collider/Drive/Sensor type to deserialize based upon the file's type value
    public class PolymorphicConverter<TBase> : JsonConverter where TBase : class
    {
        private readonly string _typeProperty;
        private readonly Func<string, Type> _typeResolver;

        public PolymorphicConverter(string typeProperty, Func<string, Type> typeResolver)
        {
            _typeProperty = typeProperty;
            _typeResolver = typeResolver;
        }

        public override bool CanConvert(Type objectType)
        {
            // Returns true for TBase and for every subclass, so the converter is also consulted
            // for concrete derived types.
            return typeof(TBase).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // An explicit null leaves the member null.
            if (reader.TokenType == JsonToken.Null) return null;
            JObject obj = JObject.Load(reader);
            // A missing type property gives null, which is passed to the resolver unchanged.
            string typeValue = obj[_typeProperty]?.Value<string>();
            Type targetType = _typeResolver(typeValue);

            // A null result from the resolver, such as for an unrecognised type string, becomes a
            // serialization error that names the value.
            if (targetType == null)
                throw new JsonSerializationException("Unknown type: " + typeValue);

            // Activator needs a public parameterless constructor; the DTO subclasses have the
            // implicit one.
            object target = Activator.CreateInstance(targetType);
            // Populate fills the existing instance instead of calling Deserialize for the derived
            // type, which CanConvert would route straight back into this converter.
            serializer.Populate(obj.CreateReader(), target);

            return target;
        }

        /// <summary>
        /// Because CanWrite is false, Json.NET serializes these types itself and does not call
        /// WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
