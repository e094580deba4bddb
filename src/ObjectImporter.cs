using System;
using System.Collections.Generic;
using Dummiesman;
using EyeSim.Import;
using EyeSim.Logging;
using EyeSim.Utils;
using EyeSim.Utils.Extensions;
using UnityEngine;
using Logger = EyeSim.Logging.Logger;

namespace EyeSim
{
    public abstract class ObjectImporter<T> : Importer where T : PlaceableObject
    {
        public abstract T LoadObject(string path);
        
        protected ObjectImporter(string path, FileFormatConfig config) : base(path, config)
        {
        }

        /// <summary>
        /// Assigns .obj file as model to a PlaceableObject. Required; the .esObj file
        /// using this importer must have a .obj file to describe it.
        /// </summary>
        /// <param name="obj">The object for which to set the model.</param>
        /// <param name="parser">The FileParser for the .esObj file.</param>
        /// <returns>The model as a transform if successful, <c>null</c> otherwise</returns>
        protected virtual Transform SetModel(PlaceableObject obj, FileParser parser)
        {
            var loader = new OBJLoader();
            try
            {
                // A missing "model" key lands in the KeyNotFoundException catch below, which
                // raises an import error.
                var arguments = parser.GetArguments("model");
                var path = PathResolver.Resolve(arguments.Values[1], parser.path);

                // RaiseError throws, so Load is never reached with a null path.
                if (path == null)
                    RaiseError("Unable to locate obj file at " + arguments.Values[1], parser.path);

                var model = loader.Load(path);
                model.transform.SetParent(obj.transform);
                Logger.Verbose($"Loading object model from {path}");

                // Eight values are the keyword, the path, a scaled position (values 2-4) and Euler
                // angles in degrees (values 5-7). With any other count the model keeps its loaded
                // pose.
                if (arguments.Length == 8)
                {
                    if (Parse.TryScaledVector3(arguments.Values.Slice(2, 5), out var position)
                        && Parse.TryVector3(arguments.Values.Slice(5, 8), out var euler)
                       )
                    {
                        model.transform.SetPositionAndRotation(position, Quaternion.Euler(euler));
                    }
                    else
                    {
                        RaiseError($"Failed to parse arguments for {arguments.Values[0]}.", parser.path,
                            arguments.LineNumber);
                    }
                }

                return model.transform;
            }
            catch (KeyNotFoundException)
            {
                RaiseError("obj or model keyword is required (Path to .obj file).", parser.path);
            }

            // Reached only if the error was raised through the catch, but RaiseError always
            // throws, so this return is not reached in practice.
            return null;
        }

        /// <summary>
        /// Optional function for setting object name using the name keyword. cannot be multiword
        /// </summary>
        /// <param name="obj">The object to set.</param>
        /// <param name="parser">The FileParser for the .esObj file.</param>
        /// <returns>True if successful, <c>false</c> otherwise</returns>
        protected bool SetName(PlaceableObject obj, FileParser parser)
        {
            try
            {
                var arguments = parser.GetArguments("name");
                // Only the first token after the keyword is used, so a multiword name is cut to
                // its first word.
                obj.name = arguments.Values[1];
                obj.gameObject.name = arguments.Values[1];
                Logger.Verbose($"Setting object name to {arguments.Values[1]}");
                return true;
            }
            catch (KeyNotFoundException)
            {
                RaiseWarning("No name given.", parser.path);
            }

            // Returns true even when the name is missing. A missing name is only a warning.
            return true;
        }

        /// <summary>
        /// Optional function to set scale of model linked to the object.
        /// </summary>
        /// <param name="obj">The object to scale.</param>
        /// <param name="parser">The FileParser for the .esObj file.</param>
        /// <returns>True if ran <c>false</c> otherwise.</returns>
        protected bool SetScale(Transform obj, FileParser parser)
        {
            try
            {
                var arguments = parser.GetArguments("scale");
                if (Parse.TryFloat(arguments.Values[1], out var scale))
                {
                    // Multiplies the existing scale rather than replacing it, so the model's
                    // loaded scale is kept. E.g. loaded (2,2,2) with scale 0.5 gives (1,1,1).
                    obj.localScale *= scale;
                    Logger.Verbose($"Setting object scale to {arguments.Values[1]}");
                }
                else
                {
                    RaiseError(
                        $"Failed to parse scale argument. Expected decimal number, got {arguments.Values[1]}.",
                        parser.path,
                        arguments.LineNumber);
                }
            }
            catch (KeyNotFoundException)
            {
            }

            return true;
        }

        /// <summary>
        /// Optional function to set mass and the centre of mass of the object.
        /// </summary>
        /// <param name="obj">The object to set mass of.</param>
        /// <param name="parser">The FileParser for the .esObj file.</param>
        /// <returns>True if ran <c>false</c> otherwise.</returns>
        protected bool SetMass(PlaceableObject obj, FileParser parser)
        {
            try
            {
                var arguments = parser.GetArguments("mass");
                // Assumes the object already has a Rigidbody. Making it dynamic here is undone
                // later by SetFixed when "fixed" is present.
                var rb = obj.gameObject.GetComponent<Rigidbody>();
                rb.isKinematic = false;
                rb.useGravity = true;
                if (Parse.TryFloat(arguments.Values[1], out var mass))
                {
                    rb.mass = mass;
                    Logger.Verbose($"Setting object mass to {mass}");
                }
                else
                {
                    RaiseError($"Failed to parse mass. Expected numerical, got {arguments.Values[1]}.",
                        parser.path,
                        arguments.LineNumber);
                }

                // Five values are the keyword, the mass and a scaled centre of mass in the
                // rigidbody's local space.
                if (arguments.Length == 5)
                {
                    if (Parse.TryScaledVector3(arguments.Values.Slice(2, 5), out var centreOfMass))
                    {
                        rb.centerOfMass = centreOfMass;
                        obj.centreOfMass = centreOfMass;
                        Logger.Verbose($"Setting object centre of mass to {centreOfMass.ToString()}");
                    }
                    else
                    {
                        RaiseError("Failed to parse centre of mass.", parser.path, arguments.LineNumber);
                    }
                }
            }
            catch (KeyNotFoundException)
            {
                // The 1kg fallback relies on Unity's default Rigidbody mass. Nothing here assigns
                // it.
                RaiseWarning("Mass of object not specified. Defaulting to 1kg.", parser.path);
            }

            return true;
        }

        /// <summary>
        /// Optional function to add box, sphere and capsule colliders to the object.
        /// </summary>
        /// <param name="obj">The object to add colliders to.</param>
        /// <param name="parser">The FileParser for the .esObj file.</param>
        /// <param name="centreFirst">Whether the centre of the coillider is given before or after setting its size</param>
        /// <returns>True if ran <c>false</c> otherwise.</returns>
        protected bool SetColliders(PlaceableObject obj, FileParser parser, bool centreFirst = false)
        {
            int lineNum = 0;
            try
            {
                //Get uniform scale of object if specified
                var scale = 1f;
                // Collider sizes are multiplied by the object's "scale" so they match the model
                // scaled in SetScale. An unparsable scale falls back to 1 here, while SetScale
                // raises an error for it.
                if (parser.TryGetArguments("scale", out var scalearg) && scalearg.Values.Length > 1 &&
                    Parse.TryFloat(scalearg.Values[1], out float sc))
                    scale = sc;
                var collid = parser.GetArgumentsList("collider");

                foreach (var arg in collid)
                {
                    lineNum = arg.LineNumber;
                    // Layouts, with centreFirst true / false. Box: centre at 2-4 and size at 5-7 /
                    // the reverse. Sphere: centre 2-4 and radius 5 / radius 2 and centre 3-5.
                    // Capsule: centre 2-4, radius 5, height 6 / radius 2, height 3, centre 4-6.
                    switch (arg.Values[1].ToLower())
                    {
                        case ("box"):
                            obj.AddBoxCollider(
                                Parse.ScaledVector3(arg.Values.Slice(centreFirst ? 5 : 2, centreFirst ? 8 : 5)) * scale,
                                Parse.ScaledVector3(arg.Values.Slice(centreFirst ? 2 : 5, centreFirst ? 5 : 8)) * scale
                            );
                            break;
                        case ("sphere"):
                            obj.AddSphereCollider(
                                Parse.ScaledVector3(arg.Values.Slice(centreFirst ? 2 : 3, centreFirst ? 5 : 6)) *
                                scale,
                                Parse.ScaledFloat(centreFirst ? arg.Values[5] : arg.Values[2]) * scale);
                            break;
                        case ("capsule"):
                            obj.AddCapsuleCollider(
                                Parse.ScaledVector3(arg.Values.Slice(centreFirst ? 2 : 4, centreFirst ? 5 : 7)) *
                                scale,
                                Parse.ScaledFloat(centreFirst ? arg.Values[5] : arg.Values[2]) * scale,
                                Mathf.Abs(Parse.ScaledFloat(centreFirst ? arg.Values[6] : arg.Values[3])) * scale,
                                arg.Length == 8 ? arg.Values[7] : "y");
                            break;
                        default:
                            RaiseWarning($"Unexpected collider type: {arg.Values[1]}. Ignoring",
                                parser.path,
                                arg.LineNumber);
                            break;
                    }
                }

                return true;
            }
            catch (FormatException e)
            {
                // lineNum holds the collider line being parsed when the failure happened, so the
                // error points at that line.
                RaiseError($"Failed to parse arguments for collider: {e.Message}", parser.path, lineNum);
            }
            catch (ArgumentOutOfRangeException e)
            {
                // This handler is assumed to fire for a bad capsule axis, but any out-of-range
                // slice index would also end up here.
                RaiseError(
                    $"Failed to parse arguments for capsule collider, expected axis as x, y, or z, got {e.Message}.",
                    parser.path,
                    lineNum);
            }
            catch (KeyNotFoundException)
            {
                RaiseWarning("No colliders specified. Object will not have any physical interactions",
                    parser.path);
            }

            return true;
        }

        protected void RaiseWarning(string message, string path)
        {
            Logger.Warn($"Importing [{path}]: {message}");
        }

        /// <summary>
        /// Always throws after logging. Callers depend on this to stop the import.
        /// </summary>
        protected void RaiseError(string message, string path)
        {
            Logger.Error($"Error importing robot [{path}]: {message}");
            throw new ObjectImportFailedException(message);
        }

        protected void RaiseWarning(string message, string path, int line)
        {
            RaiseWarning(message, $"{path}:{line}");
        }

        protected void RaiseError(string message, string path, int line)
        {
            RaiseError(message, $"{path}:{line}");
        }
    }
}
