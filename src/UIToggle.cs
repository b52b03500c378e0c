/*
 * An on/off option that keeps three things in agreement for the same id: a boolean stored in
 * GameConfig, a visible indicator object and the master's toggle state.
 */
using UnityEngine;

public class UIToggle : UIOption
{
    public string id;
    public GameObject toggle;
    bool didInit;
    float actionCooldown;

    protected override void Start()
    {
        base.Start();
        init();
    }

    /// <summary>
    /// Runs once, from Start or the first FixedUpdate. It calls the master's Toggle only when the
    /// master's state disagrees with the stored value, so the stored value wins at startup.
    /// </summary>
    private void init() {
        if (!didInit) {
            didInit = true;

            if (!GameConfig.GetBool(id))
            {
                Debug.Log("Toggle init (OFF): " + id);
                toggle.SetActive(false);
                if (master.GetToggleState(id))
                {
                    master.Toggle(id);
                }
            }
            else
            {
                Debug.Log("Toggle init (ON): " + id);
                toggle.SetActive(true);
                if (!master.GetToggleState(id))
                {
                    master.Toggle(id);
                }
            }
        }
    }
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        init();
    }

    protected override void Update()
    {
        base.Update();

        if (actionCooldown > 0)
        {
            actionCooldown -= Time.unscaledDeltaTime;
        }
    }

    public override void Action()
    {
        // A 0.25 second cooldown, counted down in unscaled time by Update, drops repeated
        // activations.
        if (actionCooldown > 0)
        {
            return;
        }
        Debug.Log("Toggle: " + id + " master: " + master);
        if (master) {
            actionCooldown = 0.25f;
            master.Toggle(id);

            // The indicator, the saved value and the sound all follow the master's state after
            // toggling.
            if (master.GetToggleState(id))
            {
                Debug.Log("TOGGLE: " + id + " ON");
                toggle.SetActive(true);
                GameConfig.SetBool(id, true);
                SoundEngine.Event("MenuSelect", gameObject);
            }
            else
            {
                Debug.Log("TOGGLE: " + id + " OFF");
                toggle.SetActive(false);
                GameConfig.SetBool(id, false);
                SoundEngine.Event("MenuSelectNotPossible", gameObject);
            }
        }
    }
}
