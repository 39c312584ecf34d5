/*
 * One row of the family member management list. setItemInfo stores the member data and the
 * callback, names the object after the member UID and activates it. Activation runs OnEnable,
 * which finds and wires the controls once and then redraws the row. Each button reports the member
 * UID and an option code to the callback, while updateItem sets the name, VIP and role labels and
 * shows only the buttons that fit this member.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 家族成员管理列表的一项: 自己一行可解散、转让, 其他成员可任命副族长/解除职务、开除
    /// </summary>
    public class FamilyMemberMangerItem : MonoBehaviour
    {
        private UILabel labName;
        private UILabel labStatus;
        private UILabel labVipLevel;
        private GameObject btnDissolution;
        private GameObject btnTransfer;
        private GameObject btnAppoint;
        private GameObject btnRemoval;
        private GameObject btnExpulsion;

        private bool bInitControl = false;
        private FamilyMemberInfo m_oItemInfo;
        private MemberManagerDelegate callback;

        private void initControl()
        {
            labName = Extends.findComponent<UILabel>(transform, "name");
            labStatus = Extends.findComponent<UILabel>(transform, "status");
            labVipLevel = Extends.findComponent<UILabel>(transform, "level");
            btnDissolution = Extends.findGameObject(transform, "btnDissolution");
            btnTransfer = Extends.findGameObject(transform, "btnTransfer");
            btnAppoint = Extends.findGameObject(transform, "btnAppoint");
            btnRemoval = Extends.findGameObject(transform, "btnRemoval");
            btnExpulsion = Extends.findGameObject(transform, "btnExpulsion");

            // Option codes: 0 dissolve, 1 transfer, 2 appoint, 3 removal, 4 expulsion.
            setButtonOption(btnDissolution, 0);
            setButtonOption(btnTransfer, 1);
            setButtonOption(btnAppoint, 2);
            setButtonOption(btnRemoval, 3);
            setButtonOption(btnExpulsion, 4);
        }

        private void setButtonOption(GameObject btn, int nOption)
        {
            if (btn != null)
            {
                // The lambda reads m_oItemInfo and callback when clicked, so a row given new info
                // reports the new UID without rewiring.
                UIEventListener.Get(btn).onClick = (GameObject go) =>
                {
                    if (callback != null)
                    {
                        callback(m_oItemInfo.m_strUID, nOption);
                    }
                };
            }
        }

        void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Redraws on every enable, so a row that is hidden and shown again reflects the latest
            // stored info.
            updateItem();
        }

        public void setItemInfo(FamilyMemberInfo oInfo, MemberManagerDelegate callback)
        {
            m_oItemInfo = oInfo;
            this.callback = callback;
            gameObject.name = oInfo.m_strUID;
            // If the object is already active, SetActive(true) raises no OnEnable, so the row is
            // not redrawn here.
            gameObject.SetActive(true);
        }

        public void updateStatus(int nStatus)
        {
            // Writes the new role into the stored info, then redraws so the labels and buttons
            // follow that role.
            m_oItemInfo.m_nStatus = nStatus;
            updateItem();
        }

        public int getItemStatus()
        {
            return m_oItemInfo.m_nStatus;
        }

        public int getItemLevel()
        {
            return m_oItemInfo.m_nVipLevel;
        }

        /// <summary>
        /// 按成员身份刷新显示与可用的操作
        /// </summary>
        private void updateItem()
        {
            // A row enabled before setItemInfo keeps its prefab labels until info arrives.
            if (m_oItemInfo == null)
            {
                return;
            }

            UserInfo userInfo = UserInfo.getInstance();
            if (labName != null)
            {
                // The name is wrapped in an NGUI color tag chosen by VIP level; an empty color
                // leaves plain text.
                labName.text = m_oItemInfo.m_strName.addColorTag(userInfo.getUserNameColor(m_oItemInfo.m_nVipLevel));
            }
            if (labVipLevel != null)
            {
                labVipLevel.text = string.Format("VIP {0}", m_oItemInfo.m_nVipLevel);
            }
            if (labStatus != null)
            {
                if (m_oItemInfo.m_nStatus == (int)CMD_FC_STATUS.FC_SHOTH)
                {
                    labStatus.text = "族长";
                }
                else if (m_oItemInfo.m_nStatus == (int)CMD_FC_STATUS.FC_VICESHOTH)
                {
                    labStatus.text = "副族长";
                }
                else
                {
                    // Any status other than 1 or 2 is shown as a plain member.
                    labStatus.text = "成员";
                }
            }

            // Self is found by comparing the UID string with the current user id as text, so
            // "10086" matches a getUserId() of 10086.
            bool bSelf = m_oItemInfo.m_strUID == userInfo.getUserId().ToString();
            setButtonActive(btnDissolution, bSelf);
            setButtonActive(btnTransfer, bSelf);
            // Appoint shows only for plain members and removal only for vice leaders, so a
            // leader's row seen by someone else shows only expulsion.
            setButtonActive(btnAppoint, !bSelf && m_oItemInfo.m_nStatus == (int)CMD_FC_STATUS.FC_MEMBER);
            setButtonActive(btnRemoval, !bSelf && m_oItemInfo.m_nStatus == (int)CMD_FC_STATUS.FC_VICESHOTH);
            setButtonActive(btnExpulsion, !bSelf);
        }

        private void setButtonActive(GameObject btn, bool bActive)
        {
            if (btn != null)
            {
                btn.SetActive(bActive);
            }
        }
    }
}
