// Stand-in for UnityEngine.Coroutine (engine scheduling): the game yields only null, so a coroutine resumes in the Update phase of the next frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Coroutine {
		static readonly List<Coroutine> running = new List<Coroutine>();

		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		int resumeFrame;
		bool done;

		Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine(owner, routine);
			running.Add(c);
			c.Advance();
			return c;
		}

		void Stop() {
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

		// Resumes every coroutine that yielded in an earlier frame.
		internal static void Run() {
			foreach (Coroutine c in running.ToArray()) {
				if (!c.done && Time.frameCount >= c.resumeFrame) c.Advance();
			}
		}

		void Advance() {
			if (!owner || !owner.gameObject.activeInHierarchy) { Stop(); return; }
			bool moved;
			try {
				moved = routine.MoveNext();
			} catch (Exception e) {
				Messages.Report(e);
				Stop();
				return;
			}
			if (moved) resumeFrame = Time.frameCount + 1;
			else Stop();
		}
	}
}
