// Stand-in for UnityEngine.Animator (engine animation): keeps parameters, layer weights and the played state; no animation.
using System.Collections.Generic;

namespace UnityEngine {
	public class Animator : Behaviour {
		// What the animator holds; owned by one animator, so a copied reference (Instantiate) is copied on first use.
		class State {
			public Animator owner;
			public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
			public Dictionary<string, float> values = new Dictionary<string, float>();
			public Dictionary<int, float> layerWeights = new Dictionary<int, float>();
			public Dictionary<int, AnimatorStateInfo> playing = new Dictionary<int, AnimatorStateInfo>();
		}
		State state;

		public float speed = 1f;
		public bool applyRootMotion;
		public bool keepAnimatorControllerStateOnDisable;
		public RuntimeAnimatorController runtimeAnimatorController;
		/// <summary>
		/// Always zero here, since nothing animates; in Unity this is the root motion the last
		/// update moved.
		/// </summary>
		public Vector3 deltaPosition => Vector3.zero;

		State S {
			get {
				if (state == null) state = new State { owner = this };
				else if (state.owner != this) {
					State copy = new State { owner = this };
					foreach (var p in state.parameters) copy.parameters.Add(new AnimatorControllerParameter { name = p.name, type = p.type });
					copy.values = new Dictionary<string, float>(state.values);
					copy.layerWeights = new Dictionary<int, float>(state.layerWeights);
					copy.playing = new Dictionary<int, AnimatorStateInfo>(state.playing);
					state = copy;
				}
				return state;
			}
		}

		public AnimatorControllerParameter[] parameters => S.parameters.ToArray();

		void Set(string name, AnimatorControllerParameterType type, float value) {
			State s = S;
			// An unknown name becomes a new parameter here; in Unity the controller fixes the
			// parameters and setting an unknown one only logs a warning.
			if (!s.values.ContainsKey(name)) s.parameters.Add(new AnimatorControllerParameter { name = name, type = type });
			s.values[name] = value;
		}
		float Get(string name) => S.values.TryGetValue(name, out float v) ? v : 0f;

		public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
		public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
		public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
		/// <summary>
		/// A trigger stays set here; in Unity a transition that uses it resets it.
		/// </summary>
		public void SetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, 1f);
		public bool GetBool(string name) => Get(name) != 0f;

		public void SetLayerWeight(int layerIndex, float weight) => S.layerWeights[layerIndex] = weight;

		// layer -1 means the first layer; a time of -infinity keeps the state's time (starts at 0 here).
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			if (layer < 0) layer = 0;
			// The state is current at once and its time never advances; in Unity Play takes effect
			// at the next animator update.
			S.playing[layer] = new AnimatorStateInfo(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			S.playing.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : default(AnimatorStateInfo);
	}

	public struct AnimatorStateInfo {
		readonly string stateName;
		public float normalizedTime { get; }
		internal AnimatorStateInfo(string stateName, float normalizedTime) {
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
		}
		/// <summary>
		/// Only the plain state name matches here; Unity also accepts the "Layer.State" path.
		/// </summary>
		public bool IsName(string name) => stateName != null && stateName == name;
	}

	public class AnimatorControllerParameter {
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}

	public enum AnimatorControllerParameterType { Float, Int, Bool, Trigger }

	public class RuntimeAnimatorController : Object { }
}
