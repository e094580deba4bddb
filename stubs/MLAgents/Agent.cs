// Stand-in for ML-Agents' Agent (Unity.MLAgents). No trainer and no model can be connected here, so, as the package
// does then, actions come from Heuristic: every decision period (a DecisionRequester's, else each fixed step) the agent
// collects its observations, asks Heuristic for actions and hands them to OnActionReceived. EndEpisode, or reaching
// MaxStep when it is above 0, starts a new episode.
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;

namespace Unity.MLAgents
{
    public class Agent : MonoBehaviour
    {
        // With no behaviour parameters to read, the agent has this many continuous actions and no discrete ones.
        internal const int DefaultContinuousActions = 2;

        // Runtime state, in a class of its own so that a clone (Instantiate) starts afresh, as the package's does.
        private class RunState
        {
            public bool initialized, episodeStarted, requestDecision, requestAction, warnedNoHeuristic;
            public int stepCount, completedEpisodes, academyStepCount;
            public float reward, cumulativeReward;
            public VectorSensor sensor;
            public ActionBuffers actions;
        }

        public int MaxStep;

        private RunState run = new RunState();

        protected virtual void OnEnable() => LazyInitialize();

        protected virtual void OnDisable() { }

        // Initialize runs once, the first time the agent is enabled.
        public void LazyInitialize()
        {
            if (run.initialized) return;
            run.initialized = true;
            run.sensor = new VectorSensor(0);
            run.actions = new ActionBuffers(new float[DefaultContinuousActions], new int[0]);
            Initialize();
        }

        public virtual void Initialize() { }
        public virtual void OnEpisodeBegin() { }
        public virtual void CollectObservations(VectorSensor sensor) { }
        public virtual void OnActionReceived(ActionBuffers actions) { }

        public virtual void Heuristic(in ActionBuffers actionsOut)
        {
            if (run.warnedNoHeuristic) return;
            run.warnedNoHeuristic = true;
            Debug.LogWarning("Heuristic method called but not implemented. Returning placeholder actions.");
        }

        public void AddReward(float increment)
        {
            run.reward += increment;
            run.cumulativeReward += increment;
        }

        public void RequestDecision()
        {
            run.requestDecision = true;
            RequestAction();
        }

        public void RequestAction() => run.requestAction = true;

        public void EndEpisode()
        {
            if (!run.initialized) return;
            EndAndRestart();
        }

        // The episode's final observations are collected, as the package sends them; then a new episode begins.
        private void EndAndRestart()
        {
            run.sensor.Reset();
            CollectObservations(run.sensor);
            run.completedEpisodes++;
            run.cumulativeReward = 0f;
            run.reward = 0f;
            run.requestDecision = false;
            run.requestAction = false;
            run.actions.Clear();
            BeginEpisode();
        }

        private void BeginEpisode()
        {
            run.episodeStarted = true;
            run.stepCount = 0;
            OnEpisodeBegin();
        }

        // One academy step: requests, the step count, the decision (observations, then Heuristic), the action, MaxStep.
        private void FixedUpdate()
        {
            if (!run.initialized) return;
            if (!run.episodeStarted) BeginEpisode();

            var requester = GetComponent<DecisionRequester>();
            if (requester != null && requester.enabled)
            {
                if (run.academyStepCount % Mathf.Max(1, requester.DecisionPeriod) == 0) RequestDecision();
                if (requester.TakeActionsBetweenDecisions) RequestAction();
            }
            else
            {
                RequestDecision();
            }
            run.academyStepCount++;
            run.stepCount++;

            if (run.requestDecision)
            {
                run.requestDecision = false;
                run.sensor.Reset();
                CollectObservations(run.sensor);
                run.reward = 0f;
                run.actions.Clear();
                Heuristic(in run.actions);
            }
            if (run.requestAction)
            {
                run.requestAction = false;
                OnActionReceived(run.actions);
            }
            if (MaxStep > 0 && run.stepCount >= MaxStep) EndAndRestart();
        }
    }
}
