/*
 * Shows a dialog for entering a new family name and passes the entered text to a callback supplied
 * by the caller. Callers use the static methods, which forward to the single instance registered
 * in OnEnable and do nothing while no instance is enabled. showWidget finds the child controls on
 * first use, binds OK to the new callback, clears the input and shows the panel. After a non-empty
 * submit, OK stays disabled until setErrorTips or enableButton turns it back on. Temporary
 * messages go back to the default tip five seconds later through setTips.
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
    /// <summary>
    /// The widgets in this document always pass true for btnOK, together with the entered text.
    /// </summary>
    public delegate void ModifyNameDelegate(bool btnOK, string strName);

    public class FamilyModifyNameWidget : MonoBehaviour
    {
        private UIInput inputName;
        private GameObject btnOK;
        private GameObject btnClose;
        private GameObject panel;

        private UILabel labTips;

        /// <summary>
        /// Set only while the component is enabled, so every static entry point is a no-op when it
        /// is null.
        /// </summary>
        private static FamilyModifyNameWidget _instance = null;
        public static void showWidget(ModifyNameDelegate callback)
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

        public static void enableButton()
        {
            if (_instance != null)
            {
                _instance.enablePanelButton();
            }
        }

        private void OnEnable()
        {
            // Hiding only the child panel leaves this component enabled, so _instance stays set
            // while the dialog is closed.
            _instance = this.transform.GetComponent<FamilyModifyNameWidget>();
        }

        private void OnDisable()
        {
            _instance = null;
        }

        private bool bInitControl = false;
        /// <summary>
        /// Runs its lookups once, and every later showPanel reuses the references it finds.
        /// </summary>
        private void initControl()
        {
            if (bInitControl)
            {
                return;
            }
            bInitControl = true;

            inputName = Extends.findComponent<UIInput>(this.transform, "panel/name_widget/nameV");
            btnOK = Extends.findGameObject(this.transform, "panel/name_widget/btnNameOK");
            btnClose = Extends.findGameObject(this.transform, "panel/widget/close");
            panel = Extends.findGameObject(this.transform, "panel");

            labTips = Extends.findComponent<UILabel>(this.transform, "panel/name_widget/tips");

            if (btnClose != null)
            {
                // Close only hides the panel and never calls the callback.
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
                labTips.text = string.Format("提示: 修改家族名称需消耗100黄钻");
            }
        }

        private void showPanel(ModifyNameDelegate callback)
        {
            initControl();

            if (btnOK != null)
            {
                Extends.enableButton(btnOK, true);
                // Assigning onClick replaces the handler from any earlier showPanel, so a click
                // calls only the latest callback.
                UIEventListener.Get(btnOK).onClick = (go) =>
                {
                    string strName = string.Empty;
                    if (inputName != null)
                    {
                        strName = inputName.value;
                    }

                    if (string.IsNullOrEmpty(strName))
                    {
                        labTips.text = string.Format("家族名称不能为空!");
                        // Invoke finds setTips by name and restores the default tip 5 seconds
                        // later. Each rejected click schedules another restore.
                        this.Invoke("setTips", 5f);
                        return;
                    }

                    // Disabled so the name cannot be submitted twice while the caller handles it.
                    // setErrorTips or enableButton enables it again.
                    Extends.enableButton(btnOK, false);

                    if (callback != null)
                    {
                        callback(true, strName);
                    }
                };
            }

            if (inputName != null)
            {
                inputName.value = string.Empty;
            }

            // Replaces any error left over from an earlier show, so the dialog always opens with
            // the default tip.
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
            // Re-enables OK so the user can correct the name and retry after the caller reports an
            // error.
            Extends.enableButton(btnOK, true);
            this.Invoke("setTips", 5f);
        }

        private void enablePanelButton()
        {
            // Lets the caller unlock OK without showing a message, for example after a request
            // finishes with no error text.
            Extends.enableButton(btnOK, true);
        }
    }
}
