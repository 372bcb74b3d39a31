// Stands in for UnityEngine.Rigidbody: velocity, forces and gravity integrated at each fixed step; the physics part pushes dynamic bodies out of static colliders (no bounce, no friction).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 force, impulse, torque, angularImpulse;

		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f / mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: impulse += f / mass; break;
				default: impulse += f; break;
			}
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);

		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += mode == ForceMode.Force ? t / mass : t;
			else angularImpulse += mode == ForceMode.Impulse ? t / mass : t;
		}

		public void AddForceAtPosition(Vector3 f, Vector3 at, ForceMode mode = ForceMode.Force)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(at - position, f), mode);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			var from = explosionPosition - Vector3.up * upwardsModifier;
			var d = position - from;
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce((dist > 1e-5f ? d / dist : Vector3.up) * explosionForce * scale, mode);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - position);

		/// <summary>
		/// WakeUp does nothing in this stub, which has no sleeping bodies; Unity's WakeUp forces a
		/// sleeping rigidbody awake.
		/// </summary>
		public void WakeUp() { }

		internal void Step(float dt)
		{
			if (isKinematic) { force = impulse = torque = angularImpulse = Vector3.zero; return; }
			var v = velocity + impulse + force * dt;
			if (useGravity) v += Physics.gravity * dt;
			velocity = v;
			var w = angularVelocity + angularImpulse + torque * dt;
			angularVelocity = w * Mathf.Clamp01(1f - angularDrag * dt);
			force = impulse = torque = angularImpulse = Vector3.zero;
			transform.position += velocity * dt;
			float speed = angularVelocity.magnitude;
			if (speed > 1e-6f) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
		}
	}
}
