/*
 * An ML-Agents agent that drives a wheel-collider car along a list of PathNode cells. It observes
 * the current target cell, its body position and its speed, and maps two discrete action branches
 * to steering angle and motor torque. Each action step also raycasts for obstacles ahead, sets
 * brakes, syncs wheel meshes, advances to the next cell when close, and charges a small time
 * penalty. FixedUpdate resets the car and ends the episode when the cumulative reward drops to
 * -250 or the body falls below y -20. The body is child 0, and SetDestination must supply a path
 * of at least two nodes before resets or observations.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;

public class CarController : Agent
{
    [HideInInspector]
    public List<PathNode> path;
    [HideInInspector]
    public int currentNode = 1;
    public float currentSpeed;
    public bool isBreaking, pause;
    /// <summary>
    /// Set by CheckCollision on each action step; it brakes the car even when isBreaking is false.
    /// </summary>
    private bool carCollisionStop;
    /// <summary>
    /// The body's local rotation taken in Start and restored by every CarReset.
    /// </summary>
    private Quaternion baseRotation;

    // Properties
    [SerializeField]
    private Vector3 centerOfMass;
    [SerializeField]
    private Texture2D textureNormal;
    [SerializeField]
    private Texture2D textureBraking;

    public WheelCollider frontDW, frontPW, rearDW, rearPW;
    public Transform frontDT, frontPT, rearDT, rearPT;
    public float wheelAngle, brakeMotorForce, maxSpeed, accelerationSpeed, collisionRayCastLength;
    public override void CollectObservations(VectorSensor sensor)
    {
        // Two target coordinates, three body position values and the speed make six floats; the
        // agent's vector observation size must match.
        sensor.AddObservation(path[currentNode].xPosition);
        sensor.AddObservation(path[currentNode].zPosition);
        sensor.AddObservation(transform.GetChild(0).position);
        sensor.AddObservation(currentSpeed);
    }
    public override void OnActionReceived(ActionBuffers actions)
    {
        // While paused the whole step is skipped, so the torque keeps its last value and no time
        // penalty is charged.
        if (!pause)
        {
            float forwardAmount = 0;
            float turnAmount = 0;
            // Branch 0: 0 coasts, 1 accelerates, 2 reverses at half the rate; Acceleration adds
            // the value to the existing torque.
            switch (actions.DiscreteActions[0])
            {
                case 0:
                    forwardAmount = 0;
                    break;
                case 1:
                    forwardAmount = accelerationSpeed;
                    break;
                case 2:
                    forwardAmount = -accelerationSpeed / 2;
                    break;
            }
            // Branch 1: 1 steers by +wheelAngle, 2 by -wheelAngle.
            switch (actions.DiscreteActions[1])
            {
                case 0:
                    turnAmount = 0;
                    break;
                case 1:
                    turnAmount = wheelAngle;
                    break;
                case 2:
                    turnAmount = -wheelAngle;
                    break;
            }

            Steer(turnAmount);
            Acceleration(forwardAmount);
            // CheckCollision runs before Breaking so the brakes react to this step's raycast.
            CheckCollision();
            Breaking();
            UpdateWheelPoses();
            CheckDistance();
            // Spread so a full episode of MaxStep steps costs 1 in total.
            AddReward(-1f / MaxStep);
        }
    }
    public override void Heuristic(in ActionBuffers actionsOut)
    {
        int forwardAction = 0;
        if (Input.GetKey(KeyCode.UpArrow))
        {
            forwardAction = 1;
        }
        // Checked after Up, so holding both arrows reverses; likewise Left wins over Right.
        if (Input.GetKey(KeyCode.DownArrow))
        {
            forwardAction = 2;
        }
        int turnAction = 0;
        if (Input.GetKey(KeyCode.RightArrow))
        {
            turnAction = 1;
        }
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            turnAction = 2;
        }

        ActionSegment<int> discreteActions = actionsOut.DiscreteActions;
        discreteActions[0] = forwardAction;
        discreteActions[1] = turnAction;
    }
    /// <summary>
    /// Keeps the caller's list and draws it in red for 10 seconds in the scene view.
    /// </summary>
    public void SetDestination(List<PathNode> newPath)
    {
        path = newPath;
        for (int i = 0; i < path.Count - 1; i++)
        {
            Debug.DrawLine(new Vector3(path[i].xPosition, 2f, path[i].zPosition) * Globals.PlaneBounds.x,
            new Vector3(path[i + 1].xPosition, 2f, path[i + 1].zPosition) * Globals.PlaneBounds.z,
            Color.red, 10f);
        }
    }
    /// <summary>
    /// Puts the body above path[0] at y 1.5, turns the whole agent to face path[1]'s cell object,
    /// then shifts the body 1.75 along the parent's local x.
    /// </summary>
    public void CarReset()
    {
        currentNode = 1;
        transform.GetChild(0).transform.position = new Vector3(
            path[0].xPosition * Globals.PlaneBounds.x,
            1.5f,
            path[0].zPosition * Globals.PlaneBounds.z);
        transform.LookAt(Globals.ReturnObjMap()[path[1].xPosition, path[1].zPosition].transform.position);
        transform.GetChild(0).transform.localPosition += new Vector3(1.75f, 0, 0);
        //Reset the rotation of the car
        transform.GetChild(0).transform.localRotation = baseRotation;

        isBreaking = false;
        // Only the front wheels are driven or braked; rear torque is never set here.
        frontDW.motorTorque = frontPW.motorTorque = 0;
        currentSpeed = 0;
        transform.GetChild(0).GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
    private void CheckCollision()
    {
        RaycastHit hit;
        // The mask holds only this object's own layer, so the ray ignores everything else.
        LayerMask layerMask = 1 << gameObject.layer;
        // The ray starts at the body's last child and runs along the body's forward axis for
        // collisionRayCastLength.
        if (Physics.Raycast(transform.GetChild(0).GetChild(transform.GetChild(0).childCount - 1).transform.position,
        transform.GetChild(0).forward, out hit, collisionRayCastLength, layerMask))
        {
            carCollisionStop = true;
        }
        else
        {
            carCollisionStop = false;
        }
    }
    private void Breaking()
    {
        if (isBreaking || carCollisionStop)
        {
            // The body texture swaps to show braking.
            transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = textureBraking;
            frontDW.brakeTorque = brakeMotorForce;
            frontPW.brakeTorque = brakeMotorForce;
        }
        else
        {
            transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = textureNormal;
            frontDW.brakeTorque = 0;
            frontPW.brakeTorque = 0;
        }
    }
    private void CheckDistance()
    {
        // The target sits at y 2 and the distance is 3D, so body height counts; a body at y 1.5
        // straight under the target is 0.5 away and moves on. The last cell stays the target.
        float distance = Vector3.Distance(new Vector3(path[currentNode].xPosition * Globals.PlaneBounds.x, 2f, path[currentNode].zPosition * Globals.PlaneBounds.z), transform.GetChild(0).position);
        if (distance < 2 && currentNode != path.Count - 1)
        {
            currentNode += 1;
        }
    }
    private void Steer(float turnAmount)
    {
        frontPW.steerAngle = turnAmount;
        frontDW.steerAngle = turnAmount;
    }
    private void Acceleration(float forwardAmount)
    {
        // Circumference times rpm is distance per minute; times 60 over 1000 gives km/h when the
        // radius is in metres. Example: radius 0.35 and 500 rpm give about 66.
        currentSpeed = 2 * Mathf.PI * frontDW.radius * frontDW.rpm * 60 / 1000;
        if (Mathf.Abs(currentSpeed) < maxSpeed && isBreaking == false)
        {
            // Torque adds up on every step while accelerating, so it keeps growing until maxSpeed
            // is reached either way or braking begins.
            frontDW.motorTorque = frontPW.motorTorque = frontPW.motorTorque + forwardAmount;
        }
        else
        {
            // Past maxSpeed or while braking the torque drops to 0, so acceleration builds up from
            // zero again. carCollisionStop is not checked here.
            frontDW.motorTorque = frontPW.motorTorque = 0;
        }
    }
    private void UpdateWheelPoses()
    {
        UpdateWheelPose(frontDW, frontDT);
        UpdateWheelPose(frontPW, frontPT);
        UpdateWheelPose(rearDW, rearDT);
        UpdateWheelPose(rearPW, rearPT);
    }
    private void UpdateWheelPose(WheelCollider wheelCollider, Transform wheelTransform)
    {
        Vector3 pos;
        Quaternion quat;
        wheelCollider.GetWorldPose(out pos, out quat);
        // Only rotation is copied; the wheel mesh position stays where it is.
        wheelTransform.rotation = quat;
    }
    private void Start()
    {
        // The serialized value is an offset added to the Rigidbody's own centre of mass.
        transform.GetChild(0).GetComponent<Rigidbody>().centerOfMass += centerOfMass;
        isBreaking = false;
        baseRotation = transform.GetChild(0).transform.localRotation;
    }
    private void FixedUpdate()
    {
        // The return keeps the fall check from running again after this reset.
        if (GetCumulativeReward() <= -250f)
        {
            CarReset();
            EndEpisode();
            return;
        }
        if (transform.GetChild(0).transform.position.y <= -20f)
        {
            // Falling off costs 200 on top of whatever was already lost.
            AddReward(-200f);
            CarReset();
            EndEpisode();
        }
    }
}
