/*
 * A single popup that shows a message in one of three modes: with a plain close button, with a
 * close button that reports true to a callback, or as a question with OK and Cancel buttons. The
 * static confirm and query methods forward to the instance recorded in OnEnable and return false
 * when none has been enabled. Each show hides the other modes' buttons, sets fresh click handlers
 * and activates panel, and every handler hides panel again.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class ConfirmWidget : MonoBehaviour
    {
        UILabel labContent;
        UILabel labCancel;
        UILabel labOk;
        GameObject btnOK;
        GameObject btnCancel;
        GameObject btnClose;
        GameObject panel;

        private bool bInitControl = false;
        void OnEnable()
        {
            // The instance is recorded in OnEnable, so the static entry points work only after
            // this object has been enabled at least once.
            _instance = GetComponent<ConfirmWidget>();
        }

        static ConfirmWidget _instance = null;
        public static bool confirm(string strMsg)
        {
            if (_instance != null)
            {
                _instance.showWidget(strMsg);
                return true;
            }
            return false;
        }

        public static bool confirm(string strMsg, ConfirmDelegate callback)
        {
            if(_instance != null)
            {
                _instance.showWidget(strMsg, callback);
                return true;
            }
            return false;
        }

        public static bool query(string strMsg, ConfirmDelegate callback)
        {
            // The default button texts already contain [b] and [-] tags, and showWidget wraps them
            // in those tags again.
            return query(strMsg, "[b]取消[-]", "[b]确定[-]", callback);
        }

        public static bool query(string strMsg, string strCancel, string strOK, ConfirmDelegate callback)
        {
            if(_instance != null)
            {
                _instance.showWidget(strMsg, strCancel, strOK, callback);
                return true;
            }
            return false;
        }

        private void showWidget(string strMsg, string strCancel, string strOK, ConfirmDelegate callback)
        {
            initControl();

            if(labContent != null)
            {
                // The message is wrapped in an NGUI color tag before being shown.
                labContent.text = string.Format("[512605]{0}[-]", strMsg);
                labContent.MakePixelPerfect();
            }

            if(labCancel != null)
            {
                labCancel.text = string.Format("[b]{0}[-]", strCancel);
            }

            if(labOk != null)
            {
                labOk.text = string.Format("[b]{0}[-]", strOK);
            }

            if(btnOK != null)
            {
                btnOK.SetActive(true);
                // onClick is assigned rather than added to, so only the latest call's callback
                // fires; OK reports true and Cancel reports false, and the callback runs before
                // panel is hidden.
                UIEventListener.Get(btnOK).onClick = (GameObject go) =>
                    {
                        if (callback != null)
                        {
                            callback(true);
                        }
                        panel.SetActive(false);
                    };
            }

            if(btnCancel != null)
            {
                btnCancel.SetActive(true);
                UIEventListener.Get(btnCancel).onClick = (GameObject go) =>
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                        panel.SetActive(false);
                    };
            }

            if(btnClose != null)
            {
                // The close button is hidden in question mode, so the popup ends only through OK
                // or Cancel.
                btnClose.SetActive(false);
            }

            panel.SetActive(true);
        }

        private void showWidget(string strMsg)
        {
            initControl();
            if (labContent != null)
            {
                labContent.text = string.Format("[512605]{0}[-]", strMsg);
                labContent.MakePixelPerfect();
            }

            if (btnOK != null)
            {
                btnOK.SetActive(false);
            }

            if (btnCancel != null)
            {
                btnCancel.SetActive(false);
            }

            if (btnClose != null)
            {
                btnClose.SetActive(true);
                // Here closing only hides panel; the overload with a callback replaces this
                // handler right after.
                UIEventListener.Get(btnClose).onClick = (GameObject go) =>
                    {
                        panel.SetActive(false);
                    };
            }
            panel.SetActive(true);
        }

        private void showWidget(string strMsg, ConfirmDelegate callback)
        {
            showWidget(strMsg);
            if (btnClose != null)
            {
                // Replaces the handler set by showWidget(strMsg), so closing reports true before
                // hiding panel; with a null callback it only hides panel.
                UIEventListener.Get(btnClose).onClick = (GameObject go) =>
                    {
                        if (callback != null)
                        {
                            callback(true);
                        }
                        panel.SetActive(false);
                    };
            }
        }



        private void initControl()
        {
            // Lookups run once per instance; every show method uses panel without a null check, so
            // the panel child must exist.
            if (bInitControl)
            {
                return;
            }
            bInitControl = true;
            panel = this.transform.findGameObject("panel");
            labContent = this.transform.findComponent<UILabel>("panel/widget/content");
            labCancel = this.transform.findComponent<UILabel>("panel/widget/cancle/text");
            labOk = this.transform.findComponent<UILabel>("panel/widget/ok/text");
            btnOK = this.transform.findGameObject("panel/widget/ok");
            btnCancel = this.transform.findGameObject("panel/widget/cancle");
            btnClose = this.transform.findGameObject("panel/widget/close");
        }

    }
}
