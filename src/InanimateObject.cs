/*
 * Placeable object whose delete only deactivates it, so undelete can restore it; dispose has the
 * object manager remove and destroy it.
 */
using EyeSim.Utils;

namespace EyeSim
{
    public class InanimateObject : PlaceableObject
    {
        public override void Delete()
        {
            gameObject.SetActive(false);
        }

        public override void Undelete()
        {
            gameObject.SetActive(true);
        }

        public override void Dispose()
        {
            Singleton<ObjectManager>.Instance.DeleteInanimateObject(this);
        }
    }
}
