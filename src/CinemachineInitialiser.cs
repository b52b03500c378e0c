/*
 * Rebinds tracks of this object's PlayableDirector timeline at runtime, by track name or by the
 * name of the object a track is bound to. FixCinemachineBindings runs at Start. It binds the
 * output track named "Cinemachine Track" to the CinemachineBrain under
 * CameraMovementControl.instance, and it caches the director, brain and track that
 * SetCamTrackActive relies on. The animator methods look up the director again on each call. Every
 * method casts the playable asset to TimelineAsset, so it must be one.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Cinemachine;

/** rebinds the cutscene tracks at runtime */
public class CinemachineInitialiser : MonoBehaviour
{
	private TrackAsset track;
	private PlayableDirector dir;
	private CinemachineBrain brain;
	private TrackAsset playerTrack;

	private void Start()
	{
		FixCinemachineBindings();
	}

	/** Fixes the brain bindings as the reference is now lost */
	public void FixCinemachineBindings()
	{
		dir = gameObject.GetComponent<PlayableDirector>();
		// brain is always stuck on the static cam
		brain = CameraMovementControl.instance.GetComponentInChildren<CinemachineBrain>();

		TimelineAsset asset = (TimelineAsset)dir.playableAsset;

		// Clearing track first means a rerun that finds no matching track leaves SetCamTrackActive
		// doing nothing, rather than using the old track.
		track = null;
		for (int i = 0; i < asset.outputTrackCount; i++)
		{
			TrackAsset candidate = asset.GetOutputTrack(i);
			// Only the first output track whose name matches exactly is used.
			if (candidate.name == "Cinemachine Track")
			{
				track = candidate;
				break;
			}
		}

		if (track != null)
		{
			dir.SetGenericBinding(track, brain);
		}
	}

	public void SetCamTrackActive(bool value)
	{
		if (dir != null && track != null)
		{
			// Muting and binding move together: active means unmuted and bound to the brain,
			// inactive means muted and unbound.
			track.muted = !value;
			// if activating... BIND
			if (value)
			{
				dir.SetGenericBinding(track, brain);
			}
			else
			{
				dir.SetGenericBinding(track, null);
			}
		}
	}

	public void UnbindPlayerAnim()
	{
		PlayableDirector dir = gameObject.GetComponent<PlayableDirector>();
		Animator anim = PlayerGlobal.instance.GetComponentInChildren<Animator>();

		TimelineAsset asset = (TimelineAsset)dir.playableAsset;

		for (int i = 0; i < asset.outputTrackCount; i++)
		{
			playerTrack = asset.GetOutputTrack(i);
			Object o = dir.GetGenericBinding(playerTrack);
			if (o != null)
			{
				Debug.Log(o.name);
				// Any track bound to an object whose name contains "crow" is unbound, whatever the
				// track type; the match is case-sensitive.
				if (o.name.Contains("crow"))
				{
					dir.SetGenericBinding(playerTrack, null);
				}
			}
		}
	}

	public void UnbindAnimator(string nameId)
	{
		PlayableDirector dir = gameObject.GetComponent<PlayableDirector>();
		TimelineAsset asset = (TimelineAsset)dir.playableAsset;

		for (int i = 0; i < asset.outputTrackCount; i++)
		{
			playerTrack = asset.GetOutputTrack(i);
			// This is an exact type comparison, so subclasses of AnimationTrack are skipped, and
			// the name must match exactly.
			if (playerTrack.GetType() == typeof(AnimationTrack))
			{
				Object o = dir.GetGenericBinding(playerTrack);
				if (o != null)
				{
					Debug.Log(o.name);
					if (o.name == nameId)
					{
						dir.SetGenericBinding(playerTrack, null);
					}
				}
			}
		}
	}

	public void BindPlayerAnimator()
	{
		PlayableDirector dir = gameObject.GetComponent<PlayableDirector>();
		Animator anim = PlayerGlobal.instance.GetComponentInChildren<Animator>();
		TimelineAsset asset = (TimelineAsset)dir.playableAsset;

		for (int i = 0; i < asset.outputTrackCount; i++)
		{
			playerTrack = asset.GetOutputTrack(i);
			// Every output track that has no binding, of any type, is given the player's Animator.
			if (dir.GetGenericBinding(playerTrack) == null)
			{
				dir.SetGenericBinding(playerTrack, PlayerGlobal.instance.GetComponentInChildren<Animator>());
			}
		}
	}
}
