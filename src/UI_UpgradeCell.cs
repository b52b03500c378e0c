/*
 * Runs a one-time upgrade cell: the item is either owned, shown by the tick icon, or not owned,
 * shown by the up-arrow icon, and it can be gated behind a save key. checkItem chooses between the
 * locked look, which hides the icons and blanks or replaces the info text, and the normal look,
 * which depends on whether the item's stack count is above zero. Purchase takes the fixed
 * currencyCost from the currency item, marks the cell bought, adds the item, and plays a white
 * flash and a scale tween. The up arrow pulses whenever the cached currency covers the cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_UpgradeCell : UICollectableCell {

	public string requiredKey;
	public Image iconUp;
	public Image iconTick;
	public Image lockedIcon;
	public Image mainIcon;
	public int currencyCost;
	float scaleVariation = 0.1f;
	Color darkColor = new Color(0.5f, 0.5f, 0.5f);
	Color lightColor = new Color(1f,1f,1f);
	bool isLocked = false;
	bool isPurchased = false;

    float sineValue = 0f;
    int currentCurrencyTotal = 0;

    public AnimationCurve purchaseCurve;
	float purchaseTween;

    protected override void Update()
    {
        base.Update();

        updateIconScale();
    }

    protected override void checkItem()
    {
        Debug.Log("LOCKED checkItem");
        // An empty requiredKey means the cell has no gate. Otherwise the current save must have
        // the key unlocked.
        if ((requiredKey == "") || GameSave.currentSave.IsKeyUnlocked(requiredKey))
        {
            Debug.Log("LOCKED checkItem SUCCESS");
            isLocked = false;
            if (lockedIcon)
            {
                lockedIcon.gameObject.SetActive(false);
            }
            if (mainIcon)
            {
                mainIcon.gameObject.SetActive(true);
            }
            base.checkItem();

            InventoryItem item = Inventory.instance.GetItem(itemId);
            if (item)
            {
                // The owned state is only set when the item is in the inventory list. A stack
                // count above zero means owned.
                setPurchased((item.stackCount > 0));
            }
        }
        else{
            Debug.Log("LOCKED checkItem FAIL");
            showLocked();
        }

        // Currency is cached for the pulse in updateIconScale. With no currency item, the previous
        // value is left unchanged.
        InventoryItem cost = Inventory.instance.GetItem("currency");
        if (cost)
        {
            currentCurrencyTotal = cost.stackCount;
        }
    }

    public override void Highlight()
    {
        base.Highlight();

        if (mainIcon)
        {
            mainIcon.color = lightColor;
        }

        if (lockedIcon)
        {
            lockedIcon.color = lightColor;
        }

        iconUp.color = iconTick.color = lightColor;
    }

    public override void DeHighlight()
    {
        base.DeHighlight();

        if (mainIcon)
        {
            mainIcon.color = darkColor;
        }

        if (lockedIcon)
        {
            lockedIcon.color = darkColor;
        }

        iconUp.color = iconTick.color = darkColor;
    }

    void setPurchased( bool value){
        // The tick and the up arrow are always shown one at a time.
        iconTick.gameObject.SetActive(value);
        iconUp.gameObject.SetActive(!value);
		isPurchased = value;
    }

	void showLocked(){
		isLocked = true;
		Debug.Log("LOCKED");
		if(lockedIcon){
			lockedIcon.gameObject.SetActive(true);
		}
		if(mainIcon){
			mainIcon.gameObject.SetActive(false);
		}
		iconUp.gameObject.SetActive(false);
		iconTick.gameObject.SetActive(false);

        if (itemInfoTextArea)
        {
            Debug.Log("LOCKED1");
            // "LOCKED" is written only while contentRenderer is visible in the hierarchy.
            // Otherwise both text areas are cleared.
            if (contentRenderer && contentRenderer.activeInHierarchy)
            {
                Debug.Log("LOCKED2");
                itemInfoTextArea.text = "";
                itemNameTextArea.text = "LOCKED";
            }else{
                itemInfoTextArea.text = "";
                itemNameTextArea.text = "";
            }
            Debug.Log("2 itemInfoTextArea: " + itemInfoTextArea.text);
        }
	}

	public bool IsLocked(){
		return isLocked;
	}

	public bool IsPurchased(){
		return isPurchased;
	}

	public void Purchase(){
		Inventory.instance.ConsumeItem(Inventory.instance.GetItem("currency"), currencyCost, false);
		setPurchased(true);
		Inventory.instance.AddItem(itemId, 1, true);

        ScreenFade.instance.fadeColor = new Color(1f, 1f, 1f, 0.4f); ;
        ScreenFade.instance.FadeIn(0.25f);

        // Drives the one-second scale tween in updateIconScale.
        purchaseTween = 1f;
    }

    void updateIconScale(){
        if (iconUp && (currentCurrencyTotal >= currencyCost))
        {
            // At 5 radians per second a full pulse takes about 1.26 s. Wrapping at 2π keeps the
            // angle small. With scaleVariation 0.1 the scale swings between 0.9 and 1.1.
            sineValue += Time.deltaTime * 5f;
            if (sineValue >= Mathf.PI * 2f)
            {
                sineValue -= Mathf.PI * 2f;
            }

            iconUp.transform.localScale = Vector3.one * (1f + Mathf.Sin(sineValue) * scaleVariation);
        }

        if (purchaseTween > 0f)
        {
            purchaseTween -= Time.deltaTime / 1f;
            // This scales the whole cell, where the stat cell scales only its icon.
            transform.localScale = Vector3.one * (1f + purchaseCurve.Evaluate(1f - purchaseTween));
        }
    }

}
