/*
 * A seed spot that grows into a healing plant. Trigger plants it once: the sprout animation plays,
 * the fruit and spotlight are shown, and UpdatePlant records the plant in the save under id and
 * raises the plant counter and achievement stat. The animation event Anim_FullyGrown marks the
 * plant fully grown and enables the consume prompt, and HealFruit later calls Consume. On Start, a
 * plant whose id is already unlocked in the save goes straight to the grown state.
 */
using UnityEngine;

public class HealPlant : ButtonTarget
{
    public string id;

    [HideInInspector]
    public bool grown = false;
    private bool fullyGrown = false;

    public ButtonPromptArea promptPlantSeed;
    public Transform fruitBone;
    public GameObject interactable;
    public GameObject interactableConsume;
    Animator anim;

    Quaternion startRotation;
    Quaternion hitRotation;
    float hitTimer;

    public Light spotLight;

    public GameObject[] forestSpirits;

    bool consumed = false;

    public static void UpdatePlant(HealPlant p)
    {
        // The save key is set after counting, so each id adds to plant_count only once; any later
        // call finds the key unlocked and does nothing.
        if (p.grown && !GameSave.GetSaveData().IsKeyUnlocked(p.id))
        {
            GameSave.GetSaveData().IncreaseCountKey("plant_count", 1);

            int plantCount = GameSave.GetSaveData().GetCountKey("plant_count");
            AchievementControl.SetStatValue("stat_plants", plantCount);

            // The achievement unlocks on the 50th plant or any later one.
            if (plantCount >= 50)
                AchievementControl.UnlockAchievement("ach_plants");

            Debug.Log("PLANT COUNT: " + GameSave.GetSaveData().GetCountKey("plant_count"));

            GameSave.GetSaveData().SetKeyState(p.id, p.grown, false);
            GameSave.SaveGameState();
        }
    }

    public static bool IsGrown(HealPlant p)
    {
        return GameSave.GetSaveData().IsKeyUnlocked(p.id);
    }

    void Start()
    {
        anim = GetComponent<Animator>();
        // This keeps the animator's state, such as the grown bool, when the object is disabled and
        // enabled again.
        anim.keepAnimatorControllerStateOnDisable = true;
        startRotation = transform.rotation;

        if (spotLight != null)
            spotLight.gameObject.SetActive(false);

        if (IsGrown(this))
        {
            anim.SetBool("grown", true);
            promptPlantSeed.gameObject.SetActive(false);
            grown = fullyGrown = true;
            promptPlantSeed.HideTrigger();

            if (interactable)
                interactable.SetActive(false);

            for (int x = 0; x < forestSpirits.Length; x++)
                forestSpirits[x].SetActive(true);

            if (interactableConsume)
            {
                interactableConsume.SetActive(true);
                ButtonPromptArea bpa = interactableConsume.GetComponent<ButtonPromptArea>();
                if (bpa)
                    bpa.TurnOnFromPlant();
            }
        }
        else
        {
            fruitBone.gameObject.SetActive(false);

            for (int x = 0; x < forestSpirits.Length; x++)
                forestSpirits[x].SetActive(false);
        }
    }

    public override void Trigger()
    {
        base.Trigger();

        if (!grown)
            SoundEngine.Event("HealthSeedPlant", gameObject);

        doGrow();
    }

    void Update()
    {
        if (hitTimer > 0f)
        {
            // Dividing by 0.25 makes a hitTimer of 1 run out in a quarter second, easing the
            // rotation back from hitRotation to startRotation.
            hitTimer -= Time.deltaTime / 0.25f;
            transform.rotation = Quaternion.Lerp(startRotation, hitRotation, hitTimer);
        }

        if (!consumed)
        {
            // While the plant grows, the spotlight narrows toward 30 degrees, closing 5 ×
            // deltaTime of the remaining gap each frame.
            if (grown && !fullyGrown && spotLight != null && spotLight.isActiveAndEnabled)
                spotLight.spotAngle = Mathf.Lerp(spotLight.spotAngle, 30f, Time.deltaTime * 5f);
        }
        else if (spotLight != null)
        {
            spotLight.spotAngle = Mathf.Lerp(spotLight.spotAngle, 0f, Time.deltaTime * 2f);
            // An exponential lerp never quite reaches 0, so the light is disabled once the angle
            // drops under 0.1 degrees.
            if (spotLight.spotAngle <= 0.1f)
                spotLight.enabled = false;
        }
    }

    void doGrow()
    {
        if (!grown)
        {
            fruitBone.gameObject.SetActive(true);
            promptPlantSeed.HideTrigger();
            grown = true;
            anim.SetTrigger("sprout");
            UpdatePlant(this);

            if (spotLight != null)
                spotLight.gameObject.SetActive(true);
        }
    }

    public bool IsFullyGrown()
    {
        return fullyGrown;
    }

    public void Consume()
    {
        consumed = true;
        Debug.Log("PLANT CONSUMED");

        fullyGrown = false;
        anim.SetTrigger("release");
        fruitBone.gameObject.SetActive(false);

        if (spotLight != null)
        {
            ParticleSystem ps = spotLight.GetComponentInChildren<ParticleSystem>();
            if (ps)
                ps.Stop();
        }
    }

    public void Anim_FullyGrown()
    {
        fullyGrown = true;
        promptPlantSeed.gameObject.SetActive(false);
        grown = fullyGrown = true;

        if (interactableConsume)
            interactableConsume.SetActive(true);
    }
}
