/*
 * Shows a dialog for entering a family name prefix. It rejects empty input on the spot and
 * otherwise passes the text to a callback supplied by the caller. The static methods forward to
 * the instance registered while the component is enabled. The child paths match those of the name
 * dialog. After a non-empty submit, OK stays disabled until setErrorTips runs, since this class
 * has no separate enableButton entry point.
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
    public delegate void ModifyPrefixDelegate(bool btnOK, string strPrefix);

    public class FamilyModifyPrefixWidget : MonoBehaviour
    {
        private UIInput inputPrefix;
        private GameObject btnOK;
        private GameObject btnClose;
        private GameObject panel;

        private UILabel labTips;

        /// <summary>
        /// The static entry points silently ignore calls while this is null, that is, while the
        /// component is disabled.
        /// </summary>
        private static FamilyModifyPrefixWidget _instance = null;
        public static void showWidget(ModifyPrefixDelegate callback)
        {
            if (_instance != null)
            {
                _instance.showPanel(callback);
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
            // Registers this component, and OnDisable clears it again.
            _instance = this.transform.GetComponent<FamilyModifyPrefixWidget>();
        }

        private void OnDisable()
        {
            _instance = null;
        }

        private bool bInitControl = false;
        /// <summary>
        /// The lookups run once, and every later showPanel reuses the references found here.
        /// </summary>
        private void initControl()
        {
            if (bInitControl)
            {
                return;
            }
            bInitControl = true;

            inputPrefix = Extends.findComponent<UIInput>(this.transform, "panel/name_widget/nameV");
            btnOK = Extends.findGameObject(this.transform, "panel/name_widget/btnNameOK");
            btnClose = Extends.findGameObject(this.transform, "panel/widget/close");
            panel = Extends.findGameObject(this.transform, "panel");

            labTips = Extends.findComponent<UILabel>(this.transform, "panel/name_widget/tips");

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

        private void setTips()
        {
            if (labTips != null)
            {
                // The default tip shows an example of the prefix joined to a member name with an
                // underscore.
                labTips.text = string.Format("如设置\"梭哈\",则家族成员的名称为\"梭哈_张三\"");
            }
        }

        private void showPanel(ModifyPrefixDelegate callback)
        {
            initControl();

            if (btnOK != null)
            {
                Extends.enableButton(btnOK, true);
                // Assigning onClick replaces any earlier handler, so only the most recent callback
                // is called.
                UIEventListener.Get(btnOK).onClick = (go) =>
                {
                    string strPrefix = string.Empty;
                    if (inputPrefix != null)
                    {
                        strPrefix = inputPrefix.value;
                    }

                    if (string.IsNullOrEmpty(strPrefix))
                    {
                        // Shows the empty-prefix message, and setTips brings back the example tip
                        // 5 seconds later.
                        labTips.text = string.Format("家族前缀不能为空!");
                        this.Invoke("setTips", 5f);
                        return;
                    }

                    // Blocks repeat submits until the caller reports an error through
                    // setErrorTips.
                    Extends.enableButton(btnOK, false);

                    if (callback != null)
                    {
                        callback(true, strPrefix);
                    }
                };
            }

            if (inputPrefix != null)
            {
                // The input starts empty on every show, unlike the notice dialog, which is filled
                // in.
                inputPrefix.value = string.Empty;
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
            // Re-enables OK so the user can edit the prefix and submit again. The error text
            // reverts 5 seconds later.
            Extends.enableButton(btnOK, true);
            this.Invoke("setTips", 5f);
        }
    }
}
