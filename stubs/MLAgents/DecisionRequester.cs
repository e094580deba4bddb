// Stand-in for ML-Agents' DecisionRequester (Unity.MLAgents): on the Agent's object, it sets how often the agent decides
// (every DecisionPeriod fixed steps) and whether it repeats its last action in between.
using UnityEngine;

namespace Unity.MLAgents
{
    public class DecisionRequester : MonoBehaviour
    {
        public int DecisionPeriod = 5;
        public bool TakeActionsBetweenDecisions = true;
    }
}
