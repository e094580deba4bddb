// Stand-in for ML-Agents' VectorSensor (Unity.MLAgents.Sensors): collects an agent's vector observations as floats.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        private readonly List<float> observations = new List<float>();

        // The size is what the behaviour declares; with no trainer here nothing pads or cuts to it.
        public VectorSensor(int observationSize, string name = null) { }

        public void AddObservation(float observation) => observations.Add(observation);
        public void AddObservation(int observation) => observations.Add(observation);
        public void AddObservation(bool observation) => observations.Add(observation ? 1f : 0f);

        public void AddObservation(Vector2 observation)
        {
            observations.Add(observation.x);
            observations.Add(observation.y);
        }

        public void AddObservation(Vector3 observation)
        {
            observations.Add(observation.x);
            observations.Add(observation.y);
            observations.Add(observation.z);
        }

        public void AddObservation(Quaternion observation)
        {
            observations.Add(observation.x);
            observations.Add(observation.y);
            observations.Add(observation.z);
            observations.Add(observation.w);
        }

        public void AddObservation(IList<float> observation)
        {
            foreach (var f in observation) observations.Add(f);
        }

        // One float per choice: 1 at the observed index, 0 elsewhere.
        public void AddOneHotObservation(int observation, int range)
        {
            for (int i = 0; i < range; i++) observations.Add(i == observation ? 1f : 0f);
        }

        internal void Reset() => observations.Clear();

        internal IReadOnlyList<float> Observations => observations;
    }
}
