using System;
using System.Globalization;
using UnityEngine;

namespace EyeSim.Utils
{
    /// <summary>
    /// Number parsing for the text file formats, independent of the machine's locale. "Scaled"
    /// values are millimetres in the file and metres in the result.
    /// </summary>
    public static class Parse
    {
        private const float MillimetresToMetres = 0.001f;

        public static bool TryFloat(string s, out float value)
        {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public static bool TryInt(string s, out int value)
        {
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public static bool TryVector3(string x, string y, string z, out Vector3 value)
        {
            value = Vector3.zero;
            if (!TryFloat(x, out float vx) || !TryFloat(y, out float vy) || !TryFloat(z, out float vz)) return false;
            value = new Vector3(vx, vy, vz);
            return true;
        }

        // The array must hold exactly three values.
        public static bool TryVector3(string[] values, out Vector3 value)
        {
            if (values == null || values.Length != 3)
            {
                value = Vector3.zero;
                return false;
            }
            return TryVector3(values[0], values[1], values[2], out value);
        }

        public static bool TryScaledFloat(string s, out float value)
        {
            bool parsed = TryFloat(s, out value);
            value *= MillimetresToMetres;
            return parsed;
        }

        public static bool TryScaledVector3(string[] values, out Vector3 value)
        {
            bool parsed = TryVector3(values, out value);
            value *= MillimetresToMetres;
            return parsed;
        }

        /// <exception cref="FormatException">The value is not a number.</exception>
        public static float ScaledFloat(string s)
        {
            if (!TryScaledFloat(s, out float value))
                throw new FormatException($"'{s}' is not a number.");
            return value;
        }

        /// <exception cref="FormatException">The values are not three numbers.</exception>
        public static Vector3 ScaledVector3(string[] values)
        {
            if (!TryScaledVector3(values, out Vector3 value))
                throw new FormatException($"'{string.Join(" ", values)}' is not three numbers.");
            return value;
        }
    }
}
