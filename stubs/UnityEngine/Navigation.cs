// Stand-in for the Unity engine: a NavMeshAgent that drives straight at its destination, and a flat NavMesh.
namespace UnityEngine
{
    /// <summary>
    /// Mesh queries treat every point as on the mesh; an agent keeps its own destination and link
    /// state, which Move reads without ever using a NavMeshPath.
    /// </summary>
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public struct OffMeshLinkData
    {
        public Vector3 startPos { get; set; }
        public Vector3 endPos { get; set; }
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Always true at the source point, unlike Unity, which returns false when no navmesh lies
        /// within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }

    // The frame loop moves each active enabled agent once a frame (before Update) by speed × deltaTime toward its
    // destination, stopping exactly at it, unless stopped or on an off-mesh link.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, baseOffset;
        public bool updateRotation = true;
        public int avoidancePriority = 50, areaMask = NavMesh.AllAreas;
        public bool isStopped;
        Vector3 dest, vel;
        bool pathSet, onLink;
        OffMeshLinkData link;

        Vector3 offset => new Vector3(0f, baseOffset, 0f);
        Vector3 navPosition => transform.position - offset;

        public Vector3 destination { get => pathSet ? dest : navPosition; set => SetDestination(value); }
        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("SetDestination can only be called on an active agent."); return false; }
            dest = target;
            pathSet = true;
            return true;
        }
        public Vector3 velocity => vel;

        public Vector3 desiredVelocity
        {
            get
            {
                if (!pathSet || isStopped || onLink) return Vector3.zero;
                Vector3 d = dest - navPosition;
                return d.magnitude > 1E-4f ? d.normalized * speed : Vector3.zero;
            }
        }

        public void Stop() { isStopped = true; vel = Vector3.zero; }
        public void Resume() => isStopped = false;

        // Off-mesh links: the host or a test puts the agent on one; CompleteOffMeshLink lands it at endPos.
        public bool isOnOffMeshLink { get => onLink; set => onLink = value; }
        public OffMeshLinkData currentOffMeshLinkData => onLink ? link : default;
        public void SetOffMeshLink(OffMeshLinkData data)
        {
            link = data;
            onLink = true;
        }
        public void CompleteOffMeshLink()
        {
            if (!onLink) return;
            onLink = false;
            transform.position = link.endPos + offset;
            link = default;
        }

        internal void Move(float dt)
        {
            vel = Vector3.zero;
            if (!pathSet || isStopped || onLink || dt <= 0f) return;
            Vector3 p = navPosition, d = dest - p;
            // The agent reaches full speed at once and turns instantly, where Unity's agent uses
            // acceleration and angularSpeed.
            float dist = d.magnitude, step = Mathf.Min(speed * dt, dist);
            if (step <= 0f) return;
            Vector3 np = step >= dist ? dest : p + d / dist * step;
            vel = (np - p) / dt;
            transform.position = np + offset;
            Vector3 flat = new Vector3(d.x, 0f, d.z);
            if (updateRotation && flat.sqrMagnitude > 1E-8f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
