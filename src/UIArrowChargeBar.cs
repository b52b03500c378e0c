/*
 * A single charge meter made of UIArrowChargeNode children. CreateBar rebuilds the nodes and
 * carries over the old bar's fill fraction. GainCharge and LoseCharge change currentCharge, and
 * checkCharges redraws each node as full or empty. It also highlights the nodes the next shot
 * would spend.
 */
using UnityEngine;

public class UIArrowChargeBar : MonoBehaviour
{
    public static UIArrowChargeBar instance;

    public GameObject arrowChargeNodePrefab;

    float currentCharge = 4;

    float requiredChargesPerShot = 1f;

    bool halfCharges;

    UIArrowChargeNode[] nodeList;

    /// <summary>
    /// After a successful gain, further GainCharge calls are ignored for 0.15 s. For example, two
    /// gains in the same tick add only once.
    /// </summary>
    float cooldown;

    float hiddenStoredCharges;

    /// <summary>
    /// FixedUpdate ticks left before GainCharge(10) runs. The clamp turns that into a full bar.
    /// </summary>
    int maxDelay;

    void Awake()
    {
        instance = this;
        
        hiddenStoredCharges = currentCharge;
    }

    void OnDestroy()
    {
        if(instance == this)
        {
            instance = null;
        }
    }

    void FixedUpdate()
    {
        if(cooldown > 0f)
        {
            cooldown -= Time.fixedDeltaTime;
        }

        if(maxDelay > 0)
        {
            maxDelay--;
            if(maxDelay <= 0)
            {
                GainCharge(10);
            }
        }
    }

    public void GainCharge(int charges=1)
    {
        if(cooldown <= 0f)
        {
            cooldown = 0.15f;
            currentCharge += charges;
            // Clamped to the node count, so CreateBar must have built nodeList first.
            if(currentCharge > nodeList.Length)
            {
                currentCharge = nodeList.Length;
            }
            if(nodeList.Length > 0)
            hiddenStoredCharges = currentCharge;
            else
            {
                // With no nodes, currentCharge clamps to 0. Instead, one charge per call is banked
                // here, whatever the count passed in.
                hiddenStoredCharges++;
            }
            checkCharges();
        }
    }

    public void SetMaxChargeDelayed()
    {
        maxDelay = 5;
    }

    public float GetChargeCount()
    {
        return currentCharge;
    }

    void checkCharges()
    {
        if(currentCharge > nodeList.Length)
        {
            currentCharge = nodeList.Length;
        }

        float current = currentCharge;

        for(int i=0;i<nodeList.Length;i++)
        {
            // Any positive remainder fills a whole node. For example, 2.5 charges on 4 nodes fill
            // nodes 0 to 2 and leave node 3 empty.
            if(current > 0)
            {
                nodeList[i].SetFullCharge();
            }else{
                nodeList[i].UseCharge();
            }
            
            current -= 1f;
        }

        bool required_not_fulfilled = false;
        if(currentCharge < requiredChargesPerShot)
        {
            required_not_fulfilled = true;
        }

        float required = requiredChargesPerShot;

        //Set highlight
        for(int i=(int)currentCharge-1;i>=0;i--)
        {
            nodeList[i].SetHighlighted((required > 0f) && !required_not_fulfilled);
            required -= 1f;
        }
    }

    public void LoseCharge(int charges=1)
    {
        // A spend larger than the current charge is rejected outright rather than partly applied.
        if(currentCharge >= charges)
        {
            currentCharge -= charges;
            if(nodeList.Length > 0)
            hiddenStoredCharges = currentCharge;
            checkCharges();
        }
    }

    public void CreateBar(int nodes, float reqCharges, bool half=false)
    {
        requiredChargesPerShot = reqCharges;

        // Keeps the fill fraction. For example, 2 of 4 stored becomes 3 of 6. On the first build
        // the bar starts full. If the old bar had no nodes, the banked count is measured against
        // the new size, capped at 1.
        float factor = 1f;
        if(nodeList != null && nodeList.Length > 0)
            factor = hiddenStoredCharges / nodeList.Length;
        if(nodeList != null && nodeList.Length <= 0)
            factor = hiddenStoredCharges/((float)nodes);

        if(factor > 1f)
        {
            factor = 1f;
        }

        foreach (Transform child in transform) {
            // Destroy only takes effect at the end of the frame, so the old nodes are deactivated
            // first to hide them at once.
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        nodeList = new UIArrowChargeNode[nodes];

        for(int i=0;i<nodes;i++)
        {
            GameObject newNode = Instantiate(arrowChargeNodePrefab, transform);
            nodeList[i] = newNode.GetComponent<UIArrowChargeNode>();
        }

        halfCharges = half;
        currentCharge = factor * nodeList.Length;
        if(nodeList.Length > 0)
        hiddenStoredCharges = currentCharge;
        checkCharges();
    }
}
