// Stand-in for UnityEngine.NavMeshAgent (plain engine stand-in; no navmesh: walks straight to its destination).
namespace UnityEngine
{
	// A MonoBehaviour here (a Behaviour in the engine) so that the frame's Update moves it.
	public class NavMeshAgent : MonoBehaviour
	{
		bool m_Stopped;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public bool autoBraking { get; set; } = true;
		public int avoidancePriority { get; set; } = 50;
		public int areaMask { get; set; } = -1;
		public Vector3 velocity { get; set; }
		public Vector3 destination { get; private set; }
		public bool hasPath { get; private set; }

		// Every enabled agent stands on the (missing) navmesh; none ever takes an off-mesh link.
		public bool isOnNavMesh
		{
			get { return isActiveAndEnabled; }
		}

		public bool isOnOffMeshLink
		{
			get { return false; }
		}

		public OffMeshLinkData currentOffMeshLinkData
		{
			get { return new OffMeshLinkData(); }
		}

		public float remainingDistance
		{
			get { return hasPath ? Vector3.Distance(transform.position, destination) : 0f; }
		}

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasPath = true;
			return true;
		}

		public bool SetPath(NavMeshPath path)
		{
			if (path.corners.Length == 0)
				return false;
			return SetDestination(path.corners[path.corners.Length - 1]);
		}

		public void Stop()
		{
			m_Stopped = true;
			velocity = Vector3.zero;
		}

		public void Resume()
		{
			m_Stopped = false;
		}

		void OnDisable()
		{
			hasPath = false;
			velocity = Vector3.zero;
		}

		// Moves straight towards the destination at speed and faces the way it goes.
		void Update()
		{
			if (!hasPath || m_Stopped)
				return;
			Vector3 position = transform.position;
			Vector3 next = Vector3.MoveTowards(position, destination, speed * Time.deltaTime);
			Vector3 step = next - position;
			velocity = Time.deltaTime > 0f ? step / Time.deltaTime : Vector3.zero;
			transform.position = next;
			step.y = 0f;
			if (step.sqrMagnitude > 0f)
				transform.rotation = Quaternion.LookRotation(step);
		}
	}
}
