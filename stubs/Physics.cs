// Stand-in for the Unity engine's physics, written for this game: only what its scripts and host
// use. Colliders are boxes that ignore rotation, and the ground is the plane y = 0.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
		public bool isTrigger;
		public bool enabled = true;

		internal virtual Vector3 extents { get { return size; } }
		internal Vector3 min { get { return transform.position + center - extents * 0.5f; } }
		internal Vector3 max { get { return transform.position + center + extents * 0.5f; } }

		internal static bool Overlap(Vector3 min1, Vector3 max1, Vector3 min2, Vector3 max2)
		{
			return min1.x < max2.x && min2.x < max1.x && min1.y < max2.y && min2.y < max1.y && min1.z < max2.z && min2.z < max1.z;
		}

		internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
	}

	public class CharacterController : Collider
	{
		public float height = 2;
		public float radius = 0.5f;
		public bool isGrounded { get; private set; }
		private HashSet<Collider> triggers = new HashSet<Collider>();

		internal override Vector3 extents { get { return new Vector3(radius * 2, height, radius * 2); } }

		// Moves, lands on the ground, tells the mover's scripts of each solid collider it overlaps
		// and a trigger's scripts of the controller entering it. A solid collider that is still
		// enabled then blocks the move along the ground.
		public void Move(Vector3 motion)
		{
			Vector3 start = transform.position, position = start + motion;
			float bottom = position.y + center.y - height / 2;
			isGrounded = bottom <= 0;
			if(isGrounded)
				position.y -= bottom;
			transform.position = position;

			HashSet<Collider> inside = new HashSet<Collider>();
			bool blocked = false;
			foreach(Collider other in FindObjectsOfType<Collider>())
				if(other != this && other.enabled && Overlap(min, max, other.min, other.max))
				{
					if(!other.isTrigger)
					{
						Engine.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = other });
						blocked |= other.enabled;
					}
					else if(inside.Add(other) && !triggers.Contains(other))
						Engine.Send(other.gameObject, "OnTriggerEnter", this);
				}
			triggers = inside;
			if(blocked)
				transform.position = new Vector3(start.x, position.y, start.z);
		}
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public enum ForceMode { Impulse }

	// A body of mass 1; the engine loop moves it with gravity.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
		public void AddTorque(Vector3 torque) { angularVelocity += torque; }
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public static class Physics
	{
		// The colliders in the box that the capsule sweeps along direction, nearest first.
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			Vector3 r = new Vector3(radius, radius, radius), end = direction * maxDistance;
			Vector3 low = Collider.Min(point1, point2) - r, high = Collider.Max(point1, point2) + r;
			Vector3 min = Collider.Min(low, low + end), max = Collider.Max(high, high + end);
			return InMask(layerMask).Where(c => Collider.Overlap(min, max, c.min, c.max))
				.OrderBy(c => Vector3.Distance(point1, c.transform.position)).Select(c => new RaycastHit { collider = c }).ToArray();
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = CapsuleCastAll(point1, point2, radius, direction, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return InMask(layerMask).Where(c => Vector3.Distance(position, Collider.Max(c.min, Collider.Min(c.max, position))) <= radius).ToArray();
		}

		static IEnumerable<Collider> InMask(int layerMask)
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);
		}
	}
}
