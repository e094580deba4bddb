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

        internal void Reset() => observations.Clear();
    }
}
