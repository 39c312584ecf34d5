/*
 * Shows one gift's price and icon in a list entry and passes its click to a callback the caller
 * supplies. setItemInfo stores the values and activates the object. OnEnable then looks up the
 * child widgets once and copies the stored values into them.
 */
using UnityEngine;

public class ChooseGiftItem : MonoBehaviour
{
    private UISprite spriteIcon;
    private UILabel labPrice;

    private bool bInitControl = false;
    private string m_strIcon;
    private long m_nPrice;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        if (!bInitControl)
        {
            initControl();
            bInitControl = true;
        }
        initUI();
    }

    void initControl()
    {
        spriteIcon = transform.findComponent<UISprite>("icon");
        labPrice = transform.findComponent<UILabel>("price");
    }

    void initUI()
    {
        if (null != labPrice)
        {
            labPrice.text = m_nPrice.addUnit();
        }
        if (null != spriteIcon)
        {
            spriteIcon.spriteName = m_strIcon;
        }
    }

    public void setItemInfo(long nPrice, string strIcon, UIEventListener.VoidDelegate ClickCallback)
    {
        if (ClickCallback != null)
        {
            UIEventListener.Get(gameObject).onClick = ClickCallback;
        }
        // The fields are stored before SetActive(true) because activation runs OnEnable, which
        // reads them. If the object is already active, OnEnable does not run, and the new values
        // are not shown until the object is enabled again.
        m_nPrice = nPrice;
        m_strIcon = strIcon;
        gameObject.SetActive(true);
    }
}
