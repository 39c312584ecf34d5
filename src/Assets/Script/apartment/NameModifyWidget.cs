/*
 * Shows the current nickname and lets the user edit it, then hands a changed name to another
 * object. Start binds the two buttons to modiyf and ok. modiyf switches to edit mode and focuses
 * the input. ok checks the entry: an empty name shows a tip, and an unchanged name returns to
 * display mode. A changed name becomes a Hashtable that is sent to eventListener via SendMessage.
 * setWidgetState switches between the display and edit views.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
    public class NameModifyWidget : MonoBehaviour
    {
        public UIButton btnModify;
        public UIButton btnOK;
        public UIInput inputName;
        public UILabel labName;
        public GameObject disableName;
        public GameObject eventListener;
        // Use this for initialization
        void Start()
        {
            // EventDelegate looks up the method by this string, so the strings must match the
            // method names exactly.
            EventDelegate modifyDelegate = new EventDelegate(this, "modiyf");
            btnModify.onClick.Add(modifyDelegate);

            EventDelegate okDelegate = new EventDelegate(this, "ok");
            btnOK.onClick.Add(okDelegate);
        }

        /// <summary>
        /// Both the input and the label are refilled from UserInfo, which discards any unsaved text
        /// in the input before bModify is applied.
        /// </summary>
        public void updateWidgetState(bool bModify)
        {
            UserInfo userInfo = UserInfo.getInstance();
            string nickName = userInfo.getNickName();
            if (inputName != null)
            {
                inputName.value = nickName;
            }
            if (labName != null)
            {
                labName.text = nickName;
            }
            setWidgetState(bModify);
        }

        public string getUserName()
        {
            string userName = string.Empty;
            if (inputName != null)
            {
                userName = inputName.value;
            }
            return userName;
        }


        private void modiyf()
        {
            setWidgetState(true);
            if (inputName != null)
            {
                inputName.isSelected = true;
            }
        }

        private void ok()
        {
            string userName = inputName.value;
            if (string.IsNullOrEmpty(userName))
            {
                TipsWidget.showTip("用户昵称不能为空!");
                return;
            }

            UserInfo userInfo = UserInfo.getInstance();
            // If the entry equals the stored nickname, the widget leaves edit mode and sends
            // nothing.
            if (userInfo.getNickName().CompareTo(userName) == 0)
            {
                setWidgetState(false);
                return;
            }

            Hashtable data = new Hashtable();
            data.Add("uid", UserInfo.getInstance().getUserId());
            data.Add("nickname", userName);
            data.Add("state", 1);

            // When a listener exists, the widget stays in edit mode because nothing here switches
            // it back. Without a listener the name is not kept, and the display reverts to the
            // stored nickname.
            if (eventListener != null)
            {
                eventListener.SendMessage("excuteModifyName", data, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                updateWidgetState(false);
            }
        }

        /// <summary>
        /// Passing true shows the OK button and the input and hides the Modify button and
        /// disableName. Passing false does the reverse.
        /// </summary>
        private void setWidgetState(bool bModify)
        {
            btnModify.gameObject.SetActive(!bModify);
            btnOK.gameObject.SetActive(bModify);
            inputName.gameObject.SetActive(bModify);
            disableName.gameObject.SetActive(!bModify);
        }
    }
}
