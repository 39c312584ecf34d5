/*
 * Controls a two-tab header whose state is 0 or 1. The active tab's background, label and mask are
 * raised by 15 depth and its mask is hidden. The other tab is lowered by 15 and masked.
 * setTitleState sets the state and stores the callback from outside, and a click on a tab's mask
 * switches the state and calls that callback.
 */
using UnityEngine;

public class FamilyTitleMgr : MonoBehaviour
{
    UIWidget bgArena;
    UIWidget bgMine;
    GameObject btnArena;
    GameObject btnMine;
    UIWidget labArena;
    UIWidget labMine;
    UIWidget maskArena;
    UIWidget maskMine;
    bool bInitControl;
    StateChangeDelegate stateChange;

    /// <summary>
    /// Starts at 0, so the prefab's own depths stand for state 0 until something changes it.
    /// </summary>
    int m_nState;//0-竞技场，1-我的家族

    public void setTitleState(int nState, StateChangeDelegate stateChangeCallback)
    {
        // Activating first runs OnEnable and initControl on a first show, so the widget fields are
        // set before the depths are changed.
        gameObject.SetActive(true);
        // Depth shifts add up, so they are applied only on a real change; calling with 1 twice
        // would otherwise lower the first tab by 30.
        if (nState != m_nState)
        {
            if (nState == 0)
            {
                addDepth(bgArena, labArena, maskArena);
                minusDepth(bgMine, labMine, maskMine);
            }
            else
            {
                minusDepth(bgArena, labArena, maskArena);
                addDepth(bgMine, labMine, maskMine);
            }
        }
        m_nState = nState;
        stateChange = stateChangeCallback;
    }

    void addButtonListener()
    {
        if (btnArena != null)
        {
            // Clicks come in through the mask objects, and an inactive object gets no clicks, so
            // only the inactive tab's visible mask can be clicked.
            UIEventListener.Get(btnArena).onClick = familyArenaClick;
        }
        if (btnMine != null)
        {
            UIEventListener.Get(btnMine).onClick = mineFamilyClick;
        }
    }


    void OnEnable()
    {
        if (!bInitControl)
        {
            initControl();
            bInitControl = true;
        }

    }


    void OnDisable()
    {

    }


    void initControl()
    {
        bgArena = transform.findComponent<UIWidget>("btnFamilyArena");
        bgMine = transform.findComponent<UIWidget>("btnMineFamily");
        labArena = transform.findComponent<UIWidget>("btnFamilyArena/Label");
        labMine = transform.findComponent<UIWidget>("btnMineFamily/Label");
        btnArena = transform.findGameObject("btnFamilyArena/mask");
        btnMine = transform.findGameObject("btnMineFamily/mask");
        maskArena = transform.findComponent<UIWidget>("btnFamilyArena/mask");
        maskMine = transform.findComponent<UIWidget>("btnMineFamily/mask");
        addButtonListener();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void familyArenaClick(GameObject go)
    {
        addDepth(bgArena, labArena, maskArena);
        minusDepth(bgMine, labMine, maskMine);
        m_nState = 0;
        if (stateChange != null)
        {
            stateChange(m_nState);
        }

    }

    void mineFamilyClick(GameObject go)
    {
        minusDepth(bgArena, labArena, maskArena);
        addDepth(bgMine, labMine, maskMine);
        m_nState = 1;
        if (stateChange != null)
        {
            stateChange(m_nState);
        }
    }

    void addDepth(UIWidget bg, UIWidget label, UIWidget mask)
    {
        // Moving all three widgets by the same amount keeps their order within the tab; depths 1,
        // 2 and 3 become 16, 17 and 18.
        bg.depth += 15;
        label.depth += 15;
        mask.depth += 15;
        mask.gameObject.SetActive(false);
    }
    void minusDepth(UIWidget bg, UIWidget label, UIWidget mask)
    {
        bg.depth -= 15;
        label.depth -= 15;
        mask.depth -= 15;
        mask.gameObject.SetActive(true);
    }
}
