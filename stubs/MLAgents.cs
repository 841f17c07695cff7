// Stand-in for ML-Agents (Agent, ActionBuffers, ActionSegment, VectorSensor). No trainer and no
// model can be had here, so, as ML-Agents does with neither, every active agent decides by its own
// Heuristic each physics step. Not ML-Agents' code.
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;

namespace Unity.MLAgents
{
    public class Agent : MonoBehaviour
    {
        /// <summary>
        /// The episode ends when its step count reaches it; 0 means never.
        /// </summary>
        public int MaxStep;
        float cumulativeReward;
        int stepCount;

        public void AddReward(float increment)
        {
            cumulativeReward += increment;
        }

        public float GetCumulativeReward() => cumulativeReward;

        public void EndEpisode()
        {
            cumulativeReward = 0f;
            stepCount = 0;
        }

        public virtual void CollectObservations(VectorSensor sensor)
        {
        }

        public virtual void OnActionReceived(ActionBuffers actions)
        {
        }

        public virtual void Heuristic(in ActionBuffers actionsOut)
        {
        }

        /// <summary>
        /// Two discrete branches of three, as the car's behaviour parameters say.
        /// </summary>
        internal static void StepAll()
        {
            foreach (Agent agent in Engine.LiveComponents<Agent>())
            {
                if (!agent.started || !agent.gameObject.activeInHierarchy)
                {
                    continue;
                }
                try
                {
                    agent.CollectObservations(new VectorSensor(0));
                    ActionBuffers actions = new ActionBuffers(new int[2]);
                    agent.Heuristic(in actions);
                    agent.OnActionReceived(actions);
                }
                catch (System.Exception e)
                {
                    Engine.LogException(e, agent.GetType().Name + ".OnActionReceived");
                }
                agent.stepCount++;
                if (agent.MaxStep > 0 && agent.stepCount >= agent.MaxStep)
                {
                    agent.EndEpisode();
                }
            }
        }
    }
}

namespace Unity.MLAgents.Actuators
{
    public struct ActionSegment<T> where T : struct
    {
        readonly T[] array;

        public ActionSegment(T[] array)
        {
            this.array = array;
        }

        public T this[int index]
        {
            get { return array[index]; }
            set { array[index] = value; }
        }
    }

    public readonly struct ActionBuffers
    {
        public ActionSegment<int> DiscreteActions { get; }

        public ActionBuffers(int[] discreteActions)
        {
            DiscreteActions = new ActionSegment<int>(discreteActions);
        }
    }
}

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        readonly List<float> observations = new List<float>();

        public VectorSensor(int observationSize)
        {
        }

        /// <summary>
        /// What a trainer would read, in the order added.
        /// </summary>
        public IReadOnlyList<float> Observations => observations;

        public void AddObservation(float observation)
        {
            observations.Add(observation);
        }

        public void AddObservation(Vector3 observation)
        {
            observations.Add(observation.x);
            observations.Add(observation.y);
            observations.Add(observation.z);
        }
    }
}
