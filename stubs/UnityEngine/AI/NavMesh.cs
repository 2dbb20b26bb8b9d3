// Stand-in for the Unity engine (UnityEngine.AI): the navigation mesh is an unbounded flat plane at height 0;
// NavMeshAgent walks its transform straight toward its destination over that plane at its speed each frame.
using System;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        internal const float PlaneHeight = 0f;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float d = Math.Abs(sourcePosition.y - PlaneHeight);
            bool ok = d <= maxDistance && areaMask != 0;
            hit = ok ? new NavMeshHit { position = new Vector3(sourcePosition.x, PlaneHeight, sourcePosition.z), normal = Vector3.up, distance = d, mask = 1, hit = true }
                     : new NavMeshHit { position = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity), distance = Mathf.Infinity };
            return ok;
        }

        // The plane has no edges: a straight move is never blocked (false), hit is the end point.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            Vector3 t = new Vector3(targetPosition.x, PlaneHeight, targetPosition.z);
            hit = new NavMeshHit { position = t, normal = Vector3.up, distance = Vector3.Distance(new Vector3(sourcePosition.x, PlaneHeight, sourcePosition.z), t), mask = 1 };
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 m_destination;
        bool m_hasPath, m_stopped;
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f, baseOffset;
        public int avoidancePriority = 50, areaMask = -1;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public bool updatePosition = true, updateRotation = true, autoBraking = true, autoRepath = true, autoTraverseOffMeshLink = true;
        public Vector3 velocity;

        public Vector3 destination { get => m_hasPath ? m_destination : transform.position; set => SetDestination(value); }
        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            m_destination = target; m_hasPath = true;
            return true;
        }
        public bool hasPath => m_hasPath;
        /// <summary>
        /// This is always false here, since a destination is usable at once, while Unity may
        /// compute a path over several frames.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool isStopped { get => m_stopped; set { m_stopped = value; if (value) velocity = Vector3.zero; } }
        public void Stop() => isStopped = true;
        public void Stop(bool stopUpdates) => isStopped = true;
        public void Resume() => isStopped = false;
        public void ResetPath() { m_hasPath = false; velocity = Vector3.zero; }
        /// <summary>
        /// This always succeeds here, while Unity returns false when newPosition is not near a
        /// NavMesh.
        /// </summary>
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; m_hasPath = false; velocity = Vector3.zero; return true; }
        public void Move(Vector3 offset) { if (updatePosition) transform.position += new Vector3(offset.x, 0f, offset.z); }
        public Vector3 nextPosition { get => transform.position; set { if (updatePosition) transform.position = value; } }
        public Vector3 steeringTarget => destination;
        public Vector3 desiredVelocity => m_hasPath && !m_stopped ? Flat(m_destination - transform.position).normalized * speed : Vector3.zero;
        public float remainingDistance => m_hasPath ? Flat(m_destination - transform.position).magnitude : 0f;

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        internal override void EngineTick()
        {
            if (!m_hasPath || m_stopped) { velocity = Vector3.zero; return; }
            Vector3 to = Flat(m_destination - transform.position);
            float dist = to.magnitude, step = speed * Time.deltaTime;
            if (dist <= stoppingDistance || dist < 1E-04f) { velocity = Vector3.zero; return; }
            float move = Math.Min(step, dist - stoppingDistance);
            Vector3 dir = to / dist;
            velocity = Time.deltaTime > 0f ? dir * (move / Time.deltaTime) : Vector3.zero;
            if (updatePosition) transform.position += dir * move;
            if (updateRotation && move > 0f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), angularSpeed * Time.deltaTime);
        }
    }
}
