using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 家族成员页: 成员列表与家族申请
    /// </summary>
    public class FamilyMemberWidget : MonoBehaviour
    {
        private MemberListWidget memberListWidget;
        private MemberApplyWidget memberApplyWidget;
        private bool bInitControl = false;
        private bool m_bApply = false;

        /// <summary>
        /// updateState null-checks both lookups, so a missing child path only hides that half of
        /// the page.
        /// </summary>
        private void initControl()
        {
            memberListWidget = Extends.findScript<MemberListWidget>(transform, "widgets/member_list");
            memberApplyWidget = Extends.findScript<MemberApplyWidget>(transform, "widgets/member_apply");
        }

        void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Reapplies the current mode on every enable, including a mode set by setApplyState
            // before the first enable.
            updateState();
        }

        void OnDisable()
        {
            // Reset so the page always reopens on the member list.
            m_bApply = false;
        }

        /// <summary>
        /// 显示家族申请(true)或成员列表(false)
        /// </summary>
        public void setApplyState(bool bApply)
        {
            m_bApply = bApply;
            updateState();
        }

        private void updateState()
        {
            if (memberListWidget != null)
            {
                memberListWidget.gameObject.SetActive(!m_bApply);
            }
            if (memberApplyWidget != null)
            {
                memberApplyWidget.gameObject.SetActive(m_bApply);
            }
        }
    }
}
