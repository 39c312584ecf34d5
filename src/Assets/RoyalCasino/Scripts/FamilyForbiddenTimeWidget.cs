/*
 * Shows a popup where the user picks one time option from a combo box, then passes the matching
 * key to a caller-supplied callback. The static showWidget forwards to the instance stored in
 * Awake. On first use, showPanel looks up the child controls once. On every call it refills the
 * combo with the display texts and rebinds OK to the new callback. OK stays disabled until a
 * selection is made. It then maps the chosen index into strKey, reports that key with true, and
 * hides the panel. Close only hides the panel.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class FamilyForbiddenTimeWidget : MonoBehaviour
    {
        private UICombox comboxTime;
        private GameObject btnOk;
        private GameObject btnClose;
        private bool bInitControl = false;
        private GameObject panel;
        private static FamilyForbiddenTimeWidget _instance = null;

        private void Awake()
        {
            // Assignment overwrites, so if several of these components wake, the last one is used
            // by showWidget.
            _instance = transform.GetComponent<FamilyForbiddenTimeWidget>();
        }

        public static void showWidget(string[] strKey, string[] strValue, TransferDelegate callback)
        {
            // Calls made before any instance has woken are silently dropped.
            if (_instance != null)
            {
                _instance.showPanel(strKey, strValue, callback);
            }
        }

        public void showPanel(string[] strKey, string[] strValue, TransferDelegate callback)
        {
            // The flag is set even if some lookups found nothing, so missing children are not
            // searched for again.
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            if (comboxTime == null)
            {
                return;
            }
            // strValue supplies the visible texts, and choosing any entry enables OK.
            comboxTime.initList(strValue, 0, delegate (string strCurrSelect)
            {
                if (btnOk != null)
                {
                    Extends.enableButton(btnOk, true);
                }
            });
            if (btnOk != null)
            {
                // Assigning onClick replaces the handler from the previous show, so OK only
                // reports to the latest callback.
                UIEventListener.Get(btnOk).onClick = delegate (GameObject go)
                {
                    if (callback != null)
                    {
                        int nIndex = comboxTime.getCurrIndex();
                        // Clamping keeps the index inside strKey when strValue is longer; e.g.
                        // index 4 with three keys reads strKey[2].
                        nIndex = Mathf.Clamp(nIndex, 0, strKey.Length - 1);
                        callback(strKey[nIndex], true);
                    }
                    hidePanel();
                };
                // Disabled after binding, so a fresh show always needs a new selection first.
                Extends.enableButton(btnOk, false);
            }
            if (panel != null)
            {
                panel.SetActive(true);
            }
        }

        public void hidePanel()
        {
            if (panel != null)
            {
                panel.SetActive(false);
            }
        }

        private void initControl()
        {
            panel = Extends.findGameObject(transform, "panel");
            btnOk = Extends.findGameObject(transform, "panel/btnOK");
            // The close button sits under "widget", not "panel", but its handler hides only the
            // panel.
            btnClose = Extends.findGameObject(transform, "widget/close");
            comboxTime = Extends.findScript<UICombox>(transform, "panel/vice_shaikh");

            if (btnClose != null)
            {
                UIEventListener.Get(btnClose).onClick = delegate (GameObject go)
                {
                    hidePanel();
                };
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }

};
