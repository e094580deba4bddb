/*
 * Builds an inanimate object from a parsed .esObj file. A new GameObject is parented under the
 * object manager's prefab container and given an InanimateObject component. The inherited steps
 * then set model, name, scale, mass and colliders in that order, followed by the optional fixed
 * keyword. Scaling acts on the model transform returned by SetModel, so the model must be set
 * first. If any step raises an import error, the half-built GameObject is destroyed and the error
 * is rethrown.
 */
using System.Collections.Generic;
using EyeSim.Import;
using EyeSim.Logging;
using EyeSim.Utils;
using UnityEngine;

namespace EyeSim
{
    public class InanimateObjectImporter : ObjectImporter<InanimateObject>
    {
        public InanimateObjectImporter(string path) : base(path, FileFormatConfig.InanimateObjectConfig)
        {
        }

        /// <summary>
        /// Loads InanimateObject from .esObj file specified by path.
        /// </summary>
        /// <param name="path">The path for the .esObj file.</param>
        public override InanimateObject LoadObject(string path)
        {
            var container =
                new GameObject();
            container.transform.SetParent(Singleton<ObjectManager>.Instance.ObjectPrefabContainer);

            var obj = container.AddComponent<InanimateObject>();
            try
            {
                var model = SetModel(obj, parser);
                SetName(obj, parser);
                SetScale(model, parser);
                SetMass(obj, parser);
                // Passing true means each collider line lists its centre values before its size or
                // radius values.
                SetColliders(obj, parser, true);
                SetFixed(obj, parser);
                return obj;
            }
            catch (ObjectImportFailedException)
            {
                Object.Destroy(obj.gameObject);
                throw;
            }
        }

        private void SetFixed(InanimateObject obj, FileParser parser)
        {
            //overrides other physics settings and renders the object immovable
            try
            {
                // Only the keyword's presence matters. Without it, KeyNotFoundException leaves the
                // physics that SetMass configured unchanged.
                parser.GetArguments("fixed");

                var rb = obj.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.isKinematic = true;
                    rb.useGravity = false;
                }

                obj.gameObject.tag = "Immovable";
            }
            catch (KeyNotFoundException)
            {
            }
        }
    }
}
