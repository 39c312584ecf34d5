/*
 * Dialog for editing the family manifesto, driven through static methods that act on the instance
 * registered while this object is enabled; while it is not enabled, they do nothing. The first
 * show finds the controls and wires the close button. Each show rebinds OK to pass the input text
 * to the latest callback. OK does not close the panel, so callers hide it with hideWidget or
 * report a problem with setErrorTips, whose text clears after five seconds.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// Called with btnOK true when OK is pressed; the close button hides the panel without calling
    /// back.
    /// </summary>
    public delegate void ModifyManifestoDelegate(bool btnOK, string strManifesto);

    /// <summary>
    /// 修改家族宣言
    /// </summary>
    public class FamilyModifyManifestoWidget : MonoBehaviour
    {
        private UIInput inputManifesto;
        private GameObject btnOK;
        private GameObject btnClose;
        private GameObject panel;

        private UILabel labTips;

        private static FamilyModifyManifestoWidget _instance = null;
        public static void showWidget(ModifyManifestoDelegate callback)
        {
            if (_instance != null)
            {
                _instance.showPanel(callback);
            }
        }

        public static void setInputValue(string strManifesto)
        {
            if (_instance != null)
            {
                _instance.setPanelInput(strManifesto);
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
            _instance = this.transform.GetComponent<FamilyModifyManifestoWidget>();
        }

        private void OnDisable()
        {
            // Cleared on disable, so static calls made while this object is inactive are ignored.
            _instance = null;
        }

        private bool bInitControl = false;
        private void initControl()
        {
            if (bInitControl)
            {
                return;
            }
            bInitControl = true;

            inputManifesto = Extends.findComponent<UIInput>(this.transform, "panel/manifesto");
            btnOK = Extends.findGameObject(this.transform, "panel/btnOk");
            btnClose = Extends.findGameObject(this.transform, "panel/widget/close");
            panel = Extends.findGameObject(this.transform, "panel");

            labTips = Extends.findComponent<UILabel>(this.transform, "panel/tips");

            if (btnClose != null)
            {
                // Closing hides only the panel and never invokes the callback.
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
                // string.Format("") yields empty text, which clears the tip label.
                labTips.text = string.Format("");
            }
        }

        private void showPanel(ModifyManifestoDelegate callback)
        {
            initControl();

            if (btnOK != null)
            {
                // Assigning onClick replaces the earlier handler, so only the callback from the
                // most recent show is called.
                UIEventListener.Get(btnOK).onClick = (go) =>
                {
                    string strManifesto = string.Empty;
                    if (inputManifesto != null)
                    {
                        strManifesto = inputManifesto.value;
                    }
                    if (callback != null)
                    {
                        callback(true, strManifesto);
                    }
                };
            }

            // Clears any tip left over from an earlier showing.
            setTips();

            if (panel != null)
            {
                panel.SetActive(true);
            }
        }

        private void setPanelInput(string strManifesto)
        {
            if (inputManifesto != null)
            {
                inputManifesto.value = strManifesto;
            }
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
            // Invoke finds setTips by name, even though it is private, and clears the tip after 5
            // seconds.
            this.Invoke("setTips", 5f);
        }
    }
}
