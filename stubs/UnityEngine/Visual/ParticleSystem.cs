// Stand-in for UnityEngine.ParticleSystem and its modules (engine particles): keeps settings, play state and a count of emitted particles; nothing is simulated.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class ParticleSystem : Component {
		bool playing = true; // playOnAwake is on by default
		int count;
		Particle[] particles = new Particle[0];
		bool playOnAwake = true;
		float simulationSpeed = 1f;
		bool emissionEnabled = true;
		MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f;
		float shapeRadius = 1f;
		bool collisionEnabled;
		Transform[] planes = new Transform[0];
		MinMaxCurve velocityX, velocityY, velocityZ;

		public bool isPlaying => playing;
		public int particleCount => count;

		public void Play() => playing = true;
		public void Stop() => playing = false;
		/// <summary>
		/// particleCount only grows here, and Stop leaves it as it is; in Unity emitted particles
		/// die after their lifetime.
		/// </summary>
		public void Emit(int count) => this.count += System.Math.Max(0, count);
		/// <summary>
		/// The params' position and velocity are dropped here; Unity gives them to the emitted
		/// particles.
		/// </summary>
		public void Emit(EmitParams emitParams, int count) => Emit(count);
		public void SetParticles(Particle[] particles, int size) {
			this.particles = new Particle[size];
			System.Array.Copy(particles, this.particles, size);
			count = size;
		}

		// Modules are handles: a copy of one still changes this system.
		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ShapeModule shape => new ShapeModule(this);
		public CollisionModule collision => new CollisionModule(this);
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

		public struct MainModule {
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
			public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
		}

		public struct EmissionModule {
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
			public MinMaxCurve rateOverDistance { get => ps.rateOverDistance; set => ps.rateOverDistance = value; }
		}

		public struct ShapeModule {
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
			public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
		}

		public struct CollisionModule {
			readonly ParticleSystem ps;
			internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.collisionEnabled; set => ps.collisionEnabled = value; }
			public void SetPlane(int index, Transform transform) {
				Transform[] p = new Transform[System.Math.Max(ps.planes.Length, index + 1)];
				System.Array.Copy(ps.planes, p, ps.planes.Length);
				p[index] = transform;
				ps.planes = p;
			}
		}

		public struct VelocityOverLifetimeModule {
			readonly ParticleSystem ps;
			internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxCurve x { get => ps.velocityX; set => ps.velocityX = value; }
			public MinMaxCurve y { get => ps.velocityY; set => ps.velocityY = value; }
			public MinMaxCurve z { get => ps.velocityZ; set => ps.velocityZ = value; }
		}

		// A constant, or a range between two constants.
		public struct MinMaxCurve {
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public MinMaxCurve(float constant) { constantMin = constant; constantMax = constant; }
			public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct EmitParams {
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
		}

		public struct Particle {
			public Vector3 position { get; set; }
			public Vector3 rotation3D { get; set; }
			public Color32 startColor { get; set; }
			public float startSize { get; set; }
		}
	}

	public sealed class ParticleSystemForceField : Behaviour {
		public ParticleSystem.MinMaxCurve gravity { get; set; }
	}

	public struct ParticleCollisionEvent {
		public Vector3 intersection { get; set; }
		public Vector3 normal { get; set; }
	}

	public static class ParticlePhysicsExtensions {
		// No particles move, so none collide: the list is emptied.
		public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents) {
			collisionEvents.Clear();
			return 0;
		}
	}
}
