/*
 * Opens at most one pending widget each time this object is enabled, driven by per-user
 * PlayerPrefs flags. On the first enable it looks up the goldmine, shop and family widgets under
 * the parent. Each enable then checks their flags in that order, opens the first widget whose flag
 * is 1 and resets that flag to 0. The public show methods open a widget directly without reading
 * or changing the flags.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class StartShowMgr : MonoBehaviour
    {
        private GameObject goldmineWidget;
        private GameObject shopWidget;
        private FamilyWidget familyWidget;
        private bool bInitControl;

        // Use this for initialization
        void Start()
        {
            
        }

        /// <summary>
        /// The lookups run only once; a widget missing at that point stays null and its flag is
        /// never checked.
        /// </summary>
        private void initControl()
        {
            goldmineWidget = Extends.findGameObject(transform.parent, "goldmine_widget");
            shopWidget = Extends.findGameObject(transform.parent, "shop_widget");
            familyWidget = Extends.findScript<FamilyWidget>(transform.parent, "family_widget");
        }

        // Update is called once per frame
        void Update()
        {

        }
        private void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            showStartWidget();
        }

        /// <summary>
        /// Keys include the user id, so user 42 uses "start_show_goldmine_42". Only the first match
        /// is opened, and any other flag still at 1 waits for a later enable.
        /// </summary>
        private void showStartWidget()
        {
            int nValue = 0;
            int nUserid = UserInfo.getInstance().getUserId();
            string strKey = string.Empty;
            if (goldmineWidget != null)
            {
                strKey = string.Format("start_show_goldmine_{0}", nUserid);
                nValue = PlayerPrefs.GetInt(strKey, 0);
                if (nValue == 1)
                {
                    goldmineWidget.SetActive(true);
                    PlayerPrefs.SetInt(strKey, 0);
                    return;
                }
            }
            if (shopWidget != null)
            {
                strKey = string.Format("start_show_shop_{0}", nUserid);
                nValue = PlayerPrefs.GetInt(strKey, 0);
                if (nValue == 1)
                {
                    shopWidget.SetActive(true);
                    PlayerPrefs.SetInt(strKey, 0);
                    return;
                }
            }
            if (familyWidget != null)
            {
                strKey = string.Format("start_show_family_{0}", nUserid);
                nValue = PlayerPrefs.GetInt(strKey, 0);
                if (nValue == 1)
                {
                    familyWidget.showWidget();
                    PlayerPrefs.SetInt(strKey, 0);
                    return;
                }
            }
        }

        public void showFamily()
        {
            if (familyWidget != null)
            {
                familyWidget.showWidget();
            }
        }

        public void showGoldmine()
        {
            if (goldmineWidget != null)
            {
                goldmineWidget.SetActive(true);
            }
        }

        public void showShop()
        {
            if (shopWidget != null)
            {
                shopWidget.SetActive(true);
            }
        }
    }
}
