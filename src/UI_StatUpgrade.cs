/*
 * Runs one levelled stat cell in the upgrade menu. The stat's level is the stack count of the
 * cell's inventory item, and it shows as a row of bar nodes lit up to that level. While the cell
 * is highlighted and the player can pay, the next node pulses. Purchase takes the price
 * Inventory.GetCostPerLevel gives for the current level out of the currency item, adds one to the
 * stat item, raises the save's running level total for achievements and saves. Highlight works out
 * whether the player can afford the next level, and the pulse depends on that result.
 */
using UnityEngine;
using UnityEngine.UI;
using static Inventory;


public class UI_StatUpgrade : UICollectableCell {

	public string requiredKey;
	public Image mainIcon;
	public int currencyCost;
	float scaleVariation = 0.1f;
	Color darkColor = new Color(0.5f, 0.5f, 0.5f);
	Color lightColor = new Color(1f, 1f, 1f);
	Color lockedColor = new Color(0.4f, 0.4f, 0.4f, 0f);

    float sineValue = 0f;
    /// <summary>
    /// Cached currency count, refreshed by checkItem and checkCanAfford. It is set to 0 when the
    /// inventory has no currency item.
    /// </summary>
    int currentCurrencyTotal = 0;

    public AnimationCurve purchaseCurve;
	float purchaseTween;

    /// <summary>
    /// Current level, kept equal to the stat item's stackCount. It is also the index of the next
    /// bar node to fill, and the stat is maxed once it reaches barNodes.Length.
    /// </summary>
    int statValue = 0;
    public Image[] barNodes;
    float sine = 0f;
    /// <summary>
    /// Set once the pulse has run, so that Update repaints the bar once the highlight or
    /// affordability is gone and the half-lit pulsing node goes back to its locked colour.
    /// </summary>
    bool wasActive = false;
    bool canAfford = false;
    Color sineColor = Color.white;

    public int GetCurrentLevel(){
        return statValue;
    }

    protected override void Start()
    {
		base.Start();
		// If the stat item is not in the inventory list, the level stays 0 and every node shows as
		// locked.
		InventoryItem item =  Inventory.instance.GetItem(itemId);
		if(item){
			statValue = item.stackCount;
		}

        updateBar();
    }

    protected override void Update()
    {
        base.Update();

        updateIconScale();

        if (highlighter.activeSelf && canAfford)
        {
            wasActive = true;
            // At max level statValue equals barNodes.Length, so this guard keeps the pulse from
            // indexing past the array.
            if (statValue < barNodes.Length)
            {
                sine += Time.deltaTime * 3f;
                // (1 + sin) / 2 runs from 0 to 1, so alpha cycles between 0 and 0.25. For example,
                // sine = π/2 gives 0.25 and sine = 3π/2 gives 0.
                sineColor.a = (1f + Mathf.Sin(sine)) * 0.5f * 0.25f;
                barNodes[statValue].color = sineColor;
            }

        }else if(wasActive){
            updateBar();
        }
    }

	protected override void checkItem(){
		Debug.Log("LOCKED checkItem");
		base.checkItem();

		InventoryItem item = Inventory.instance.GetItem(itemId);
		if(item) {
			statValue = item.stackCount;
		}

		InventoryItem cost = Inventory.instance.GetItem("currency");
		if(cost){
			currentCurrencyTotal = cost.stackCount;
		}else{
			currentCurrencyTotal = 0;
		}
	}

    void updateBar(){
        for(int i = 0; i < barNodes.Length; i++){
            if (i < statValue)
            {
                barNodes[i].color = Color.white;
            }
            else
            {
                // lockedColor has zero alpha, so levels not yet bought are invisible rather than
                // greyed.
                barNodes[i].color = lockedColor;
            }
        }
    }

    public override void Highlight()
    {
        base.Highlight();

        if (mainIcon)
        {
            mainIcon.color = lightColor;
        }
        // canAfford is only recomputed here and at the end of Purchase.
        checkCanAfford();
    }

    void checkCanAfford(){
        InventoryItem cost = Inventory.instance.GetItem("currency");
        if (cost)
        {
            currentCurrencyTotal = cost.stackCount;
        }
        else
        {
            currentCurrencyTotal = 0;
        }

        // The price of the next level is looked up by the current level. For example, at level 0
        // this reads the first cost entry.
        currencyCost = GetCostPerLevel(statValue);
        Debug.Log("Check can afford: " + currentCurrencyTotal + " cost: " + currencyCost);
        if (currentCurrencyTotal >= currencyCost)
        {
            canAfford = true;
        }
        else
        {
            canAfford = false;
        }
    }

    public override void DeHighlight()
    {
        base.DeHighlight();

        if (mainIcon)
        {
            mainIcon.color = darkColor;
        }
    }

    public bool IsMax(){
        return statValue >= barNodes.Length;
    }

    public void Purchase()
    {
        if (IsMax()){
            Debug.Log("Can't upgrade further");
            return;
        }
        currencyCost = Inventory.GetCostPerLevel(statValue);
        // canRemove is false, so the currency item stays in the list even at zero and later
        // GetItem("currency") lookups still find it.
        Inventory.instance.ConsumeItem(Inventory.instance.GetItem("currency"), currencyCost, false);
        Inventory.instance.AddItem(itemId, 1, true);

        ScreenFade.instance.fadeColor = new Color(1f, 1f, 1f, 0.4f); ;
        ScreenFade.instance.FadeIn(0.25f);

        // Starts a one-second scale tween that updateIconScale plays back.
        purchaseTween = 1f;
        // The local level is raised to match the item just added, so updateBar and the next price
        // use the new level without reading the inventory again.
        statValue++;

        if(statValue >= 5){
            AchievementControl.UnlockAchievement("ach_specialist");
        }

        // total_player_level is one save-wide counter shared by every stat cell. ach_spend unlocks
        // after 12 purchases across all stats, while ach_specialist needs 5 levels in this single
        // stat.
        GameSave.GetSaveData().AddToCountKey("total_player_level", 1);
        int playerLvl = GameSave.GetSaveData().GetCountKey("total_player_level");
        AchievementControl.SetStatValue("stat_spend", playerLvl);

        if (playerLvl >= 12)
        {
            AchievementControl.UnlockAchievement("ach_spend");
        }

        updateBar();

        GameSave.GetSaveData().Save();

        checkCanAfford();
    }

    void updateIconScale()
    {
        if (purchaseTween > 0f)
        {
            purchaseTween -= Time.deltaTime / 1f;
            // Progress runs from 0 to 1 as the tween falls from 1 to 0. For example, purchaseTween
            // 0.75 evaluates the curve at 0.25, and the scale is 1 plus that value.
            mainIcon.transform.localScale = Vector3.one * (1f + purchaseCurve.Evaluate(1f - purchaseTween));
        }
    }

}
