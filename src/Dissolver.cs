/*
 * Dissolves a loose piece away: Trigger waits delay seconds, runs the renderers' _DissolveAmount
 * from 0 to 1 over dissolveTime and then removes the object.
 */
using UnityEngine;

/// <summary>
/// Does nothing until Trigger is called; later calls are ignored, and the renderers are gathered at
/// that moment. Each renderer gets the amount through a property block, so shared materials stay
/// unchanged.
/// </summary>
public class Dissolver : MonoBehaviour
{
    public float delay = 2f;
    public float dissolveTime = 1f;

    Renderer[] renderers;
    MaterialPropertyBlock props;
    bool triggered;
    float timer;
    float tween;

    public void Trigger()
    {
        if (triggered)
            return;

        triggered = true;
        timer = delay;
        tween = 0f;
        renderers = GetComponentsInChildren<Renderer>();
        props = new MaterialPropertyBlock();
    }

    void Update()
    {
        if (!triggered)
            return;

        if (timer > 0f)
        {
            timer -= Time.deltaTime;
            return;
        }

        // With dissolveTime 1 the fade lasts about a second after the delay; a dissolveTime of 0
        // makes this step infinite, so the clamp gives 1 and the object goes at once.
        tween += Time.deltaTime / dissolveTime;

        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i])
            {
                // Reading the block first keeps any other per-renderer properties already set.
                renderers[i].GetPropertyBlock(props);
                props.SetFloat("_DissolveAmount", Mathf.Clamp(tween, 0f, 1f));
                renderers[i].SetPropertyBlock(props);
            }
        }

        if (tween >= 1f)
            Destroy(gameObject);
    }
}
