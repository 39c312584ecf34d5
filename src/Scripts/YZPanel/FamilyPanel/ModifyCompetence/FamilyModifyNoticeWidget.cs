/*
 * Shows a dialog for editing the family notice, filled in with the text the caller passes, and
 * hands the edited text to a callback. The static methods forward to the instance registered in
 * OnEnable and are ignored while none is enabled. showWidget binds the child controls once, binds
 * OK to the latest callback, fills the input and shows the panel. Unlike the name and prefix
 * dialogs, OK is never disabled, an empty notice is passed through, and the default tip is a blank
 * label.
 */
using UnityEngine;
using YZNetwork.Send;
using YZNetwork;
using SYNEVAN;
using YZNetwork.Handler;
using YZTools;
using YZLogic;
using SYNEVAN.Tools;

namespace SYNEVAN
{
    public delegate void ModifyNoticeDelegate(bool btnOK, string strNotice);

    public class FamilyModifyNoticeWidget : MonoBehaviour
    {
        private UIInput inputNotice;
        private GameObject btnOK;
        private GameObject btnClose;
        private GameObject panel;

        private UILabel labTips;

        private static FamilyModifyNoticeWidget _instance = null;
        /// <summary>
        /// The notice comes first here but second in showPanel, which takes the callback first.
        /// </summary>
        public static void showWidget(string strNotice, ModifyNoticeDelegate callback)
        {
            if (_instance != null)
            {
                _instance.showPanel(callback, strNotice);
            }
        }

        public static void hideWidget()
        {
            if (_instance != null)
            {
                _instance.hidePanel();
            }
        }

        public static void setErrorTips(string strTips)
        {
            if (_instance != null)
            {
                _instance.setPanelTips(strTips);
            }
        }

        private void OnEnable()
        {
            // Registers this component for the static calls until OnDisable clears it.
            _instance = this.transform.GetComponent<FamilyModifyNoticeWidget>();
        }

        private void OnDisable()
        {
            _instance = null;
        }

        private bool bInitControl = false;
        /// <summary>
        /// Looks up the child paths once. These paths sit directly under the panel, unlike the name
        /// and prefix layout.
        /// </summary>
        private void initControl()
        {
            if (bInitControl)
            {
                return;
            }
            bInitControl = true;

            inputNotice = Extends.findComponent<UIInput>(this.transform, "panel/notice");
            btnOK = Extends.findGameObject(this.transform, "panel/btnOk");
            btnClose = Extends.findGameObject(this.transform, "panel/widget/close");
            panel = Extends.findGameObject(this.transform, "panel");

            labTips = Extends.findComponent<UILabel>(this.transform, "panel/tips");

            if (btnClose != null)
            {
                UIEventListener.Get(btnClose).onClick = (go) =>
                {
                    if (panel != null)
                    {
                        panel.SetActive(false);
                    }
                };
            }
        }

        /// <summary>
        /// Restoring the tip means blanking the label. setPanelTips schedules this 5 seconds after
        /// showing an error.
        /// </summary>
        private void setTips()
        {
            if (labTips != null)
            {
                labTips.text = string.Format("");
            }
        }

        private void showPanel(ModifyNoticeDelegate callback, string strNotice)
        {
            initControl();

            if (btnOK != null)
            {
                Extends.enableButton(btnOK, true);
                UIEventListener.Get(btnOK).onClick = (go) =>
                {
                    // Overwrites the captured strNotice parameter on every click and rereads it
                    // from the input, so the callback gets the current input, or empty if there is
                    // no input control.
                    strNotice = string.Empty;
                    if (inputNotice != null)
                    {
                        strNotice = inputNotice.value;
                    }
                    // There is no empty check, so an empty notice reaches the callback with btnOK
                    // set to true.
                    if (callback != null)
                    {
                        callback(true, strNotice);
                    }
                };
            }

            if (inputNotice != null)
            {
                // Runs before any click, so the input is filled with the notice the caller passed
                // to showWidget.
                inputNotice.value = strNotice;
            }

            setTips();

            if (panel != null)
            {
                panel.SetActive(true);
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

        private void hidePanel()
        {
            if (panel != null)
            {
                panel.SetActive(false);
            }
        }

        private void setPanelTips(string strTips)
        {
            if (labTips != null)
            {
                labTips.text = strTips;
            }
            // The error stays visible for 5 seconds before setTips blanks it. The OK button is
            // never touched here because it was never disabled.
            this.Invoke("setTips", 5f);
        }
    }
}
