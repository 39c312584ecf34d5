/*
 * Displays one medal-exchange entry and passes the player's choice back to its owner. setMedalInfo
 * stores the item and the listener object, then redraws the icon, cost text and background. The
 * button click, wired in Start, calls exchange, which sends "showConfirmExchangeWidget" with the
 * item to the listener. If the listener is null, the click does nothing.
 */
using UnityEngine;

namespace SYNEVAN {
    /// <summary>
    ///Describes the medal shop item.  
    /// </summary>
    public class MedalShopItem : MonoBehaviour {
        public UISprite spriteIcon;
        public UISprite spriteIconEx;
        public GameObject driverBg;
        public UILabel labMedalNum;
        public UIButton btnExchange;
        private MedalItem m_oItemInfo;
        /// <summary>
        /// Receives the confirmation message; it is set only through setMedalInfo.
        /// </summary>
        private GameObject eventListener;

        void Start() {
            // NGUI finds the private exchange method by name, so renaming it breaks the click.
            EventDelegate ed = new EventDelegate(this, "exchange");
            btnExchange.onClick.Add(ed);
        }

        public void setMedalInfo(MedalItem item, GameObject listener) {
            m_oItemInfo = item;
            eventListener = listener;
            updateUI();
        }

        private void updateUI() {
            bool bShowDriver = false;
            // Without the label and both sprites the text and icon are skipped, but driverBg below
            // is still set to hidden.
            if (labMedalNum != null && spriteIcon != null && spriteIconEx != null) {
                labMedalNum.text = string.Empty;
                // resType 6 shows the gold icon and fixed text picked by id. Ids outside 1 to 10
                // leave the label empty.
                if (m_oItemInfo.resType == 6) {
                    spriteIcon.gameObject.SetActive(true);
                    spriteIconEx.gameObject.SetActive(false);
                    spriteIcon.spriteName = string.Format("gold");
                    if (m_oItemInfo.id == 1) {
                        labMedalNum.text = string.Format("[000000]1W金币[-]\n铜章x{0}", m_oItemInfo.copper);
                    } else if (m_oItemInfo.id == 2) {
                        labMedalNum.text = string.Format("[000000]1W金币[-]\n银章x{0}", m_oItemInfo.silver);
                    } else if (m_oItemInfo.id == 3) {
                        labMedalNum.text = string.Format("[000000]1W金币[-]\n金章x{0}", m_oItemInfo.gold);
                    } else if (m_oItemInfo.id == 4) {
                        labMedalNum.text = string.Format("[000000]5W金币[-]\n铜章x{0}", m_oItemInfo.copper);
                    } else if (m_oItemInfo.id == 5) {
                        labMedalNum.text = string.Format("[000000]5W金币[-]\n银章x{0}", m_oItemInfo.silver);
                    } else if (m_oItemInfo.id == 6) {
                        labMedalNum.text = string.Format("[000000]5W金币[-]\n金章x{0}", m_oItemInfo.gold);
                    } else if (m_oItemInfo.id == 7) {
                        labMedalNum.text = string.Format("[000000]10W金币[-]\n银章x{0}", m_oItemInfo.silver);
                    } else if (m_oItemInfo.id == 8) {
                        labMedalNum.text = string.Format("[000000]10W金币[-]\n金章x{0}", m_oItemInfo.gold);
                    } else if (m_oItemInfo.id == 9) {
                        labMedalNum.text = string.Format("[000000]50W金币[-]\n金章x{0}", m_oItemInfo.gold);
                    } else if (m_oItemInfo.id == 10) {
                        labMedalNum.text = string.Format("[000000]100W金币[-]\n金章x{0}", m_oItemInfo.gold);
                    }
                } else {
                    // Other types list only non-zero silver and gold costs. For example, silver 2
                    // and gold 0 gives "银章x2" followed by a newline.
                    if (m_oItemInfo.silver != 0) {
                        labMedalNum.text += string.Format("银章x{0}\n", m_oItemInfo.silver);
                    }
                    if (m_oItemInfo.gold != 0) {
                        labMedalNum.text += string.Format("金章x{0}", m_oItemInfo.gold);
                    }
                    // The sprite name is a prefix plus resId: resType 5 with resId 3 uses "gift3"
                    // on the main icon. Types 4 and 3 use the alternate icon, and any other type
                    // leaves both icons as they were.
                    if (m_oItemInfo.resType == 5) {
                        spriteIcon.gameObject.SetActive(true);
                        spriteIconEx.gameObject.SetActive(false);
                        spriteIcon.spriteName = string.Format("gift{0}", m_oItemInfo.resId);
                    } else if (m_oItemInfo.resType == 4) {
                        spriteIcon.gameObject.SetActive(false);
                        spriteIconEx.gameObject.SetActive(true);
                        spriteIconEx.spriteName = string.Format("props{0}", m_oItemInfo.resId);
                    } else if (m_oItemInfo.resType == 3) {
                        bShowDriver = true;
                        spriteIcon.gameObject.SetActive(false);
                        spriteIconEx.gameObject.SetActive(true);
                        spriteIconEx.spriteName = string.Format("driver{0}", m_oItemInfo.resId);
                    }
                }
            }
            // The driver background appears only for resType 3 items and is hidden for all others.
            if (driverBg != null) {
                driverBg.SetActive(bShowDriver);
            }
        }

        private void exchange() {
            if (eventListener != null) {
                // DontRequireReceiver keeps Unity from logging an error when no script on the
                // listener has this method.
                eventListener.SendMessage("showConfirmExchangeWidget", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
