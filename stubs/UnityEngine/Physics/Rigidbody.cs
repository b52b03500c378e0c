// Stand-in for UnityEngine.Rigidbody, RigidbodyConstraints, Joint and FixedJoint (engine physics bodies): no dynamics but gravity; in each fixed step a non-kinematic body with useGravity gains the engine's gravity in its velocity, its velocity and angular velocity move its transform, and MovePosition/MoveRotation land.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Flags]
	public enum RigidbodyConstraints {
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component {
		internal static readonly List<Rigidbody> all = new List<Rigidbody>();
		// The engine's default cap on angular speed, in radians per second.
		const float MaxAngularVelocity = 7f;
		// The engine's default gravity, in metres per second squared.
		static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

		Vector3? movePosition;
		Quaternion? moveRotation;

		public Rigidbody() { all.Add(this); }

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public RigidbodyConstraints constraints { get; set; }

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; movePosition = null; }
		}

		public Quaternion rotation {
			get { return transform.rotation; }
			set { transform.rotation = value; moveRotation = null; }
		}

		// Applied in the next fixed step.
		public void MovePosition(Vector3 position) { movePosition = position; }
		public void MoveRotation(Quaternion rot) { moveRotation = rot; }

		// A torque applied over one fixed step changes the angular velocity (inertia taken as the mass).
		public void AddTorque(float x, float y, float z) {
			angularVelocity = Vector3.ClampMagnitude(angularVelocity + new Vector3(x, y, z) * (Time.fixedDeltaTime / Math.Max(mass, 1e-6f)), MaxAngularVelocity);
		}

		internal void Step(float dt) {
			Transform t = transform;
			if (movePosition.HasValue) t.position = movePosition.Value;
			if (moveRotation.HasValue) t.rotation = moveRotation.Value;
			bool moved = movePosition.HasValue;
			movePosition = null;
			moveRotation = null;
			if (isKinematic || moved) return;
			if (useGravity && (constraints & RigidbodyConstraints.FreezePositionY) == 0) velocity += Gravity * dt;
			Vector3 v = velocity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			if (v != Vector3.zero) t.position += v;
			Vector3 w = angularVelocity;
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			float angle = w.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0f) t.rotation = Quaternion.AngleAxis(angle, w.normalized) * t.rotation;
		}
	}

	// Joints keep the body they connect to; without dynamics they hold nothing together.
	public class Joint : Component {
		public Rigidbody connectedBody { get; set; }
	}

	public class FixedJoint : Joint { }
}
