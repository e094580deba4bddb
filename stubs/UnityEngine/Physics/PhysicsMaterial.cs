// Stand-in for the engine's PhysicsMaterial (UnityEngine): friction and bounce settings, held only.
namespace UnityEngine
{
    public class PhysicsMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;
        public PhysicsMaterialCombine frictionCombine = PhysicsMaterialCombine.Average;
        public PhysicsMaterialCombine bounceCombine = PhysicsMaterialCombine.Average;

        public PhysicsMaterial() { }
        public PhysicsMaterial(string name) { this.name = name; }
    }
}
