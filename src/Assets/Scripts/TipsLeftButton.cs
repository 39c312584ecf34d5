/*
 * Drives the "new" flag on one tab that belongs to a parent TipsButton, using the shared
 * TipsStateInfo entry keyed by m_nCID and m_nIndex. Selecting the tab, or enabling it while its
 * toggle is already on, clears that entry to kNone. It then sends childStateChange to the parent
 * so the parent re-reads its own alert, and finally shows newFlag only when the stored state is 1.
 */
using UnityEngine;
using SYNEVAN;
using YZSocket;

namespace SYNEVAN
{
    public class TipsLeftButton : MonoBehaviour
    {
        public int m_nIndex = 0;
        public int m_nCID = 1000;
        public GameObject newFlag = null;
        public TipsButton tipButton = null;

        private UIToggle tog;
        public void Awake()
        {
            // The toggle is forced off on Awake, so the first OnEnable clears nothing unless
            // something sets the toggle on in between.
            tog = GetComponent<UIToggle>();
            if (tog != null)
            {
                tog.value = false;
            }
        }

        void OnEnable()
        {
            // 自动检查本button状态
            if (tog.value)
            {
                TipsStateInfo.getInstance().changeButtonState(m_nCID,m_nIndex,NewTipsType.kNone);
                if (tipButton != null)
                {
                    // DontRequireReceiver keeps this from logging an error if the parent object
                    // has no childStateChange handler.
                    tipButton.SendMessage("childStateChange", null, SendMessageOptions.DontRequireReceiver);
                }
            }
            updateFlagState();
        }

        void updateFlagState()
        {
            TipsStateInfo info = TipsStateInfo.getInstance();
            // newFlag is active only for state 1; any other value, including kNone, hides it.
            int state = info.queryButtonState(m_nCID, m_nIndex);
            if (newFlag != null)
            {
                newFlag.SetActive(state == 1);
            }
        }

        /// <summary>
        /// Same clearing path as OnEnable, but it runs unconditionally and does not check the
        /// toggle.
        /// </summary>
        void tabWasCheck()
        {
            // 本地点击消除新感叹号
            TipsStateInfo.getInstance().changeButtonState(m_nCID,m_nIndex,NewTipsType.kNone);
            if (tipButton != null)
            {
                tipButton.SendMessage("childStateChange", null, SendMessageOptions.DontRequireReceiver);
            }
            updateFlagState();
        }

        void tipsStateChange()
        {
            updateFlagState();
        }
    }
}
