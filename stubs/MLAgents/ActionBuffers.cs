// Stand-in for ML-Agents' ActionBuffers (Unity.MLAgents.Actuators): the continuous and discrete actions of one decision.
namespace Unity.MLAgents.Actuators
{
    public readonly struct ActionBuffers
    {
        public ActionSegment<float> ContinuousActions { get; }
        public ActionSegment<int> DiscreteActions { get; }

        public ActionBuffers(float[] continuousActions, int[] discreteActions)
            : this(new ActionSegment<float>(continuousActions), new ActionSegment<int>(discreteActions)) { }

        public ActionBuffers(ActionSegment<float> continuousActions, ActionSegment<int> discreteActions)
        {
            ContinuousActions = continuousActions;
            DiscreteActions = discreteActions;
        }

        public void Clear()
        {
            ContinuousActions.Clear();
            DiscreteActions.Clear();
        }
    }
}
