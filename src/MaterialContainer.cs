using UnityEngine;

namespace EyeSim
{
    /// <summary>
    /// Container for storing materials so that they can be changed when placing or unplacing objects
    /// </summary>
    public class MaterialContainer
    {
        public readonly Renderer renderer;

        /// <summary>
        /// Keeps the original materials so SetDefault can restore them. The valid and invalid
        /// arrays have the same length so every submesh slot gets the preview material.
        /// </summary>
        public readonly Material[] materials;
        public readonly Material[] validMaterials;
        public readonly Material[] invalidMaterials;

        public MaterialContainer(Renderer renderer, Material[] materials)
        {
            this.renderer = renderer;
            this.materials = materials;
            validMaterials = new Material[materials.Length];
            invalidMaterials = new Material[materials.Length];
            for (int i = 0; i < materials.Length; i++)
            {
                validMaterials[i] = ObjectManager.Instance.validMaterial;
                invalidMaterials[i] = ObjectManager.Instance.invalidMaterial;
            }
        }

        public void SetValid()
        {
            renderer.materials = validMaterials;
        }

        public void SetInvalid()
        {
            renderer.materials = invalidMaterials;
        }

        public void SetDefault()
        {
            renderer.materials = materials;
        }

        /// <summary>
        /// Destroys the renderer's own copies of its materials. Called when the object is destroyed,
        /// on the main thread, as Object.Destroy must be.
        /// </summary>
        public void Release()
        {
            foreach (var mat in materials)
            {
                Object.Destroy(mat);
            }
        }
    }
}
