/*
 * Shows the player's family section: the no-family panel, or one of three pages chosen by an
 * index. The choice is re-checked whenever the widget is enabled or the user's family ID changes.
 * Awake stores the component in a static field so static callers can switch pages or reach the
 * parent FamilyWidget, and until then those calls do nothing. The index survives disable and
 * enable, so reopening returns to the last page. Network commands are passed on unchanged to
 * FamilyArenaWidget.
 */
using System.Collections;
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 我的家族: 没有家族时显示 FamilyNoneWidget, 有家族时在家族主页、家族成员、家族聊天之间切换(显示时按所属家族显示上次的一页).
    /// 家族命令与竞技场同走 FamilyArenaWidget 按命令号的分发
    /// </summary>
    public class FamilyMineWidget : MonoBehaviour
    {
        public FamilyNoneWidget noneWidget;         // 没有家族
        public FamilyHomeWidget homeWidget;         // 0 家族主页
        public FamilyMemberWidget memberWidget;     // 1 家族成员
        public FamilyChatWidget chatWidget;         // 2 家族聊天

        /// <summary>
        /// Last page chosen, 0 to 2. It is kept while the user has no family, so that page comes
        /// back once a family is joined; any other value leaves all three pages hidden.
        /// </summary>
        private int m_nIndex = 0;

        private static FamilyMineWidget _instance = null;

        public static void addNetworkDelegate(int nNetworkCmd, NetworkCallbackDelegate callback)
        {
            FamilyArenaWidget.addNetworkDelegate(nNetworkCmd, callback);
        }

        public static void removeNetworkDelegate(int nNetworkCmd, NetworkCallbackDelegate callback)
        {
            FamilyArenaWidget.removeNetworkDelegate(nNetworkCmd, callback);
        }

        public static void sendNetworkCmd(int nNetworkCmd, Hashtable data)
        {
            FamilyArenaWidget.sendNetworkCmd(nNetworkCmd, data);
        }

        /// <summary>
        /// 切到我的家族的某一页
        /// </summary>
        public static void switchTo(int nIndex)
        {
            // Does nothing until this widget's Awake has run.
            if (_instance != null)
            {
                _instance.showAndSwitchTo(nIndex);
            }
        }

        /// <summary>
        /// 切到家族竞技场
        /// </summary>
        public static void switchFamilyArea()
        {
            // The widget must sit directly under the FamilyWidget; without a parent or that
            // component, nothing happens.
            if (_instance != null && _instance.transform.parent != null)
            {
                FamilyWidget familyWidget = _instance.transform.parent.GetComponent<FamilyWidget>();
                if (familyWidget != null)
                {
                    familyWidget.switchToFamilyArea();
                }
            }
        }

        void Awake()
        {
            _instance = GetComponent<FamilyMineWidget>();
        }

        void OnEnable()
        {
            // The listener is added here and removed in OnDisable, so family changes are only
            // followed while the widget is visible.
            UserInfo.addEventListener(UserInfoEvent.kFamilyIDChange, familyIDChange);
            // Re-applies the stored page because the family may have changed while the widget was
            // hidden.
            switchToWidget(m_nIndex);
        }

        void OnDisable()
        {
            UserInfo.removeEventListener(UserInfoEvent.kFamilyIDChange, familyIDChange);
        }

        /// <summary>
        /// 所属家族变化: 下一帧切页(身份随后才更新)
        /// </summary>
        void familyIDChange()
        {
            Invoke("showCurrWidget", 0f);
        }

        void showCurrWidget()
        {
            switchToWidget(m_nIndex);
        }

        public void showAndSwitchTo(int nIndex)
        {
            m_nIndex = nIndex;
            // Activating an inactive object runs OnEnable, which already switches using m_nIndex,
            // so the index is stored first; the call below covers the case where the object was
            // already active.
            gameObject.SetActive(true);
            switchToWidget(nIndex);
            // The apply state is cleared only when the member page actually ended up visible, that
            // is, the user has a family and nIndex is 1.
            if (memberWidget != null && memberWidget.gameObject.activeInHierarchy)
            {
                memberWidget.setApplyState(false);
            }
        }

        /// <summary>
        /// 显示家族申请
        /// </summary>
        public void showFamilyApply()
        {
            // This must come first, because showAndSwitchTo clears the apply state and the line
            // below sets it again.
            showAndSwitchTo(1);
            if (memberWidget != null && memberWidget.gameObject.activeInHierarchy)
            {
                memberWidget.setApplyState(true);
            }
        }

        private void switchToWidget(int nIndex)
        {
            m_nIndex = nIndex;
            // Example: family ID 0 with index 2 shows only the no-family panel; family ID 7 with
            // index 2 shows only the chat page.
            bool bFamily = UserInfo.getInstance().getFamilyID() != 0;
            setWidgetActive(noneWidget, !bFamily);
            setWidgetActive(homeWidget, bFamily && nIndex == 0);
            setWidgetActive(memberWidget, bFamily && nIndex == 1);
            setWidgetActive(chatWidget, bFamily && nIndex == 2);
        }

        /// <summary>
        /// Unassigned widgets are skipped, so any panel may be left empty in the inspector.
        /// </summary>
        private void setWidgetActive(MonoBehaviour widget, bool bActive)
        {
            if (widget != null)
            {
                widget.gameObject.SetActive(bActive);
            }
        }
    }
}
