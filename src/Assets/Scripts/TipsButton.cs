/*
 * Shows a spinning alert on a tips button while its stored tip state is 1, and clears that state
 * when the button is pressed. On enable, or when a child tab or a tips-state message arrives, it
 * reads the state from the shared TipsStateInfo singleton. It copies that state into index 0
 * whenever it differs from the cached value, then turns the TweenRotation on or off. Clicks are
 * ignored when hasRelationButton is set, so such a button only clears through its children.
 */
using UnityEngine;
using SYNEVAN;
using YZSocket;

namespace SYNEVAN
{
    public class TipsButton : MonoBehaviour
    {
        public int m_nIndex = 0;
        public bool hasRelationButton = false;
        public int m_nCid = 1000;

        private UIButton btnThis = null;
        private TweenRotation rotate;
        private int m_nState;

        void Awake()
        {
            rotate = GetComponent<TweenRotation>();
            btnThis = GetComponent<UIButton>();
        }

        void Start()
        {
            // The delegate is bound by method name, so renaming tipsButtonClicked silently stops
            // click handling.
            EventDelegate del = new EventDelegate(this, "tipsButtonClicked");
            if (btnThis != null)
            {
                btnThis.onClick.Add(del);
            }
        }

        void OnEnable()
        {
            // 更新本button状态
            updateButtonState();
        }

        /// <summary>
        /// 设置按钮动画
        /// </summary>
        void setButtonState()
        {
            if (rotate == null)
            {
                return;
            }
            rotate.enabled = (m_nState == 1);
        }

        /// <summary>
        /// With hasRelationButton the state comes from getZeroIndexButtonState, otherwise from
        /// queryButtonState at index 0. m_nState starts at 0, so the first refresh writes back only
        /// a non-zero state.
        /// </summary>
        private void updateButtonState()
        {
            TipsStateInfo info = TipsStateInfo.getInstance();
            int state = info.getZeroIndexButtonState(m_nCid);
            if (!hasRelationButton)
            {
                state = info.queryButtonState(m_nCid, 0);
            }
            if (m_nState != state)
            {
                info.changeButtonState(m_nCid,0,state);
            }
            m_nState = state;
            setButtonState();
        }


        /// <summary>
        /// Called by name through SendMessage from TipsLeftButton after a child tab clears its own
        /// state, so this parent re-reads and may stop spinning.
        /// </summary>
        public void childStateChange()
        {
            // 孩子点击消除新感叹号
            updateButtonState();
        }

        void tipsStateChange()
        {
            updateButtonState();
        }

        /// <summary>
        /// 本地点击按钮清除新感叹号
        /// </summary>
        void tipsButtonClicked()
        {
            if (hasRelationButton)
            {
                return;
            }
            // Clears the state at m_nIndex, not at index 0, and updates the cache directly without
            // re-querying.
            TipsStateInfo info = TipsStateInfo.getInstance();
            info.changeButtonState(m_nCid,m_nIndex,NewTipsType.kNone);
            m_nState = NewTipsType.kNone;
            setButtonState();
        }
    }
}
