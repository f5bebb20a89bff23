// Stand-in for the Unity engine's navigation: every point counts as open ground, paths are
// straight and agents walk straight to their destination. Not Unity's code.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    /// <summary>
    /// Walks its transform over the ground straight toward the destination at speed, facing the
    /// way it walks, until it is within stoppingDistance; stopped or disabled, it stands.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        [System.NonSerialized] Vector3 target;
        [System.NonSerialized] bool hasPath;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }

        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            return true;
        }

        public float remainingDistance => hasPath ? Flat(target - transform.position).magnitude : 0f;

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        internal override void EngineUpdate()
        {
            if (!enabled || isStopped || !hasPath) return;
            Vector3 way = Flat(target - transform.position);
            float distance = way.magnitude;
            if (distance <= stoppingDistance || distance < 1e-4f) return;
            Vector3 direction = way / distance;
            float step = System.Math.Min(speed * Time.deltaTime, distance);
            transform.position += direction * step;
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}
