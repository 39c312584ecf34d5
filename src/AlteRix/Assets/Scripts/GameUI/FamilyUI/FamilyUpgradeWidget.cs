/*
 * Drives the family upgrade panel. It checks three requirements for the current level, which come
 * from FamilyWidget: the family's honour, the player's crystals from UserInfo, and a gift count
 * from AssetsInfo. It masks each unmet item, fills a progress bar, and enables the upgrade button
 * only when all three are met and a next level up to 10 exists. The static showWidget,
 * updateWidget and hideWidget forward to the instance registered in OnEnable, so they do nothing
 * until that object has been enabled. Controls are looked up by path on the first showPanel.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class FamilyUpgradeWidget : MonoBehaviour
    {
        UILabel labHonour;
        UILabel labCrystal;
        UILabel labPlane;

        GameObject maskHonour;
        GameObject maskCrystal;
        GameObject maskPlane;

        UILabel labCurrLevel;
        UISprite spriteCurrLevel;

        UILabel labNextLevel;
        UISprite spriteNextLevel;

        UISlider progressCondition;

        GameObject btnUpgrade;

        UILabel labTips;

        GameObject btnClose;
        GameObject panel;
        GameObject plane;

        /// <summary>
        /// Makes initControl run its path lookups and attach the close handler only once per
        /// component.
        /// </summary>
        bool bInitControl = false;

        /// <summary>
        /// m_nHonour is the family's current honour and m_nLevel its level. showPanel or
        /// updatePanel set them before calling updateUI, which reads them.
        /// </summary>
        long m_nHonour = 0;
        int m_nLevel = 0;

        /// <summary>
        /// Set in OnEnable and never cleared, so it keeps the last enabled instance.
        /// </summary>
        static FamilyUpgradeWidget _instance = null;
        public static void showWidget(int nLevel, long nHonour, FamilyUpgradeDelegate callback)
        {
            if (_instance != null)
                _instance.showPanel(nLevel, nHonour, callback);
        }

        public static void hideWidget()
        {
            if (_instance != null)
                _instance.hidePanel();
        }

        void showPanel(int nLevel, long nHonour, FamilyUpgradeDelegate callback)
        {
            m_nHonour = nHonour;
            m_nLevel = nLevel;
            initControl();
            if(btnUpgrade != null)
            {
                // The click handler is assigned with "=", replacing the previous show's handler so
                // callbacks don't stack. updateUI runs after this and sets UIButton.isEnabled from
                // the requirements.
                Extends.enableButton(btnUpgrade, true);
                UIEventListener.Get(btnUpgrade).onClick = delegate(GameObject go)
                {
                    // Disabling the button before invoking the callback keeps further clicks from
                    // firing it until the next show or refresh enables it again.
                    Extends.enableButton(btnUpgrade, false);
                    if (callback != null)
                        callback(true);
                };
            }

            updateUI();

            if (panel != null)
                panel.SetActive(true);
        }

        public static void updateWidget(int nLevel, long nHonour)
        {
            if (_instance != null)
                _instance.updatePanel(nLevel, nHonour);
        }

        /// <summary>
        /// Does not call initControl. If it runs before the first showPanel, every control is still
        /// null, so only the two fields change.
        /// </summary>
        void updatePanel(int nLevel, long nHonour)
        {
            m_nLevel = nLevel;
            m_nHonour = nHonour;
            updateUI();
        }

        void updateUI()
        {
            // Weighted progress: honour adds 0.4, crystals 0.4 and the gift count 0.2, so the
            // total reaches 1.0 only when all three are met. For example, honour and crystals met
            // but not the gift count gives 0.8: an 80% bar and a disabled button.
            float flNum = 0;
            long nHonour = FamilyWidget.getUpgradeNeedHonour(m_nLevel);
            if(labHonour != null)
            {
                labHonour.text = string.Format("荣誉点:{0}", nHonour);
            }
            bool bEnough = m_nHonour >= nHonour;
            if(maskHonour != null)
            {
                maskHonour.SetActive(!bEnough);
            }
            flNum += bEnough ? 0.4f : 0.0f;

            long nCrystal = FamilyWidget.getUpgradeNeedCrystal(m_nLevel);
            if(labCrystal != null)
            {
                labCrystal.text = string.Format("黄钻:{0}", nCrystal);
            }
            UserInfo userInfo = UserInfo.getInstance();
            long nSelfCrystal = userInfo.getCrystals();
            bEnough = nSelfCrystal >= nCrystal;
            if(maskCrystal != null)
            {
                maskCrystal.SetActive(!bEnough);
            }
            flNum += bEnough ? 0.4f : 0.0f;

            long nPlane = FamilyWidget.getUpgradeNeedPlane(m_nLevel);
            if(labPlane != null)
            {
                labPlane.text = string.Format("大飞机:{0}架", nPlane);
            }

            // A zero requirement hides the gift row. Any count of at least zero then counts as
            // enough and still adds 0.2.
            if (plane != null)
                plane.SetActive(nPlane > 0);

            AssetsInfo info = AssetsInfo.getInstance();
            long nSelfPlane = info.getGiftNum(8);
            bEnough = nSelfPlane >= nPlane;
            if(maskPlane != null)
            {
                maskPlane.SetActive(!bEnough);
            }
            flNum += bEnough ? 0.2f : 0.0f;

            
            //计算进度条进度值

            if(progressCondition != null)
            {
                progressCondition.value = flNum;
            }
            

            if(labCurrLevel != null)
            {
                labCurrLevel.text = string.Format("L{0}", m_nLevel);
            }
            if(spriteCurrLevel != null)
            {
                spriteCurrLevel.spriteName = string.Format("family_level_{0}", m_nLevel);
            }

            int nNextLevel = m_nLevel + 1;
            // Level 10 is treated as the top level. At level 10, the next-level label and sprite
            // (11) are hidden and the upgrade button stays disabled.
            bool bHide = nNextLevel > 10;
            if(labNextLevel != null)
            {
                labNextLevel.gameObject.SetActive(!bHide);
                labNextLevel.text = string.Format("L{0}", nNextLevel);
            }
            if(spriteNextLevel != null)
            {
                spriteNextLevel.gameObject.SetActive(!bHide);
                spriteNextLevel.spriteName = string.Format("family_level_{0}", nNextLevel);
            }

            if(btnUpgrade != null)
            {
                UIButton btnComp = btnUpgrade.GetComponent<UIButton>();
                if(btnComp != null)
                {
                    // Needs both a next level and the full 1.0 from all three requirements.
                    btnComp.isEnabled = !bHide && flNum - 1.0f >= 0;
                }
            }

            if(labTips != null)
            {
                labTips.text = FamilyWidget.getUpgradeDesc(m_nLevel);
            }
        }

        void hidePanel()
        {
            if (panel != null)
                panel.SetActive(false);
        }

        void OnEnable()
        {
            // GetComponent returns this same component, which registers it as the target of the
            // static entry points.
            _instance = transform.GetComponent<FamilyUpgradeWidget>();
        }

        void initControl()
        {
            if (bInitControl)
                return;
            bInitControl = true;

            labHonour = Extends.findComponent<UILabel>(transform, "panel/honour/labHonour");
            labCrystal = Extends.findComponent<UILabel>(transform, "panel/crystal/labCrystal");
            labPlane = Extends.findComponent<UILabel>(transform, "panel/plane/Label");

            maskHonour = Extends.findGameObject(transform, "panel/honour/mask");
            maskCrystal = Extends.findGameObject(transform, "panel/crystal/mask");
            maskPlane = Extends.findGameObject(transform, "panel/plane/mask");

            labCurrLevel = Extends.findComponent<UILabel>(transform, "panel/curr_level");
            spriteCurrLevel = Extends.findComponent<UISprite>(transform, "panel/curr_level/level");

            labNextLevel = Extends.findComponent<UILabel>(transform, "panel/next_level");
            spriteNextLevel = Extends.findComponent<UISprite>(transform, "panel/next_level/level");

            labTips = Extends.findComponent<UILabel>(transform, "panel/labTips");

            progressCondition = Extends.findComponent<UISlider>(transform, "panel/progress");

            btnUpgrade = Extends.findGameObject(transform, "panel/upgrade");

            btnClose = Extends.findGameObject(transform, "panel/widget/close");
            panel = Extends.findGameObject(transform, "panel");

            plane = Extends.findGameObject(transform, "panel/plane");

            if(btnClose != null)
            {
                // Closing only hides the panel and never invokes the upgrade callback.
                UIEventListener.Get(btnClose).onClick = delegate(GameObject go)
                {
                    if (panel != null)
                        panel.SetActive(false);
                };
            }

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
