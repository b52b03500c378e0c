// Stand-in for UnityEngine.Coroutine and the yield instructions (engine scheduling): coroutines resume in the player loop's phases.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction {
		float waitUntil = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting {
			get {
				if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < waitUntil) return true;
				waitUntil = -1f;
				return false;
			}
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public sealed class Coroutine : YieldInstruction {
		internal enum Phase { Update, Fixed, EndOfFrame }

		static readonly List<Coroutine> running = new List<Coroutine>();

		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		double resumeTime;
		int resumeFrame;
		internal bool done;

		Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine(owner, routine);
			running.Add(c);
			c.Advance();
			return c;
		}

		internal void Stop() {
			done = true;
			running.Remove(this);
		}

		internal static void StopAll(MonoBehaviour owner) {
			if (running.Count == 0) return;
			running.RemoveAll(c => {
				if (c.owner != (object)owner) return false;
				c.done = true;
				return true;
			});
		}

		internal static void StopEverything() {
			foreach (Coroutine c in running) c.done = true;
			running.Clear();
		}

		// Resumes every coroutine whose wait ends in this phase of the frame.
		internal static void Run(Phase phase) {
			foreach (Coroutine c in running.ToArray()) {
				if (!c.done && c.IsReady(phase)) c.Advance();
			}
		}

		bool IsReady(Phase phase) {
			switch (waitingFor) {
				case WaitForFixedUpdate _: return phase == Phase.Fixed;
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
			}
			if (phase != Phase.Update || Time.frameCount < resumeFrame) return false;
			switch (waitingFor) {
				case WaitForSeconds _: return Time.timeAsDouble >= resumeTime;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		void Advance() {
			while (!done) {
				if (!owner || !owner.gameObject.activeInHierarchy) { Stop(); return; }
				IEnumerator top = stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Messages.Report(e);
					Stop();
					return;
				}
				if (!moved) {
					stack.Pop();
					if (stack.Count == 0) {
						Stop();
						foreach (Coroutine c in running.ToArray()) {
							if (c.waitingFor == this && !c.done) c.Advance();
						}
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) {
					stack.Push(nested);
					continue;
				}
				waitingFor = y;
				resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds w) resumeTime = Time.timeAsDouble + w.seconds;
				return;
			}
		}
	}
}
