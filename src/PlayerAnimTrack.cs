/*
 * A Timeline animation track whose mixer is built exactly as the base AnimationTrack builds it.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

public class PlayerAnimTrack : AnimationTrack
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return base.CreateTrackMixer(graph, go, inputCount);
    }
}
