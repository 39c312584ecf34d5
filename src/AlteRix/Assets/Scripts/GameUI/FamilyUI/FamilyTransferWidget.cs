/*
 * Lets the user pick one member from a drop-down and passes that member's ID to a
 * TransferDelegate. showWidget goes through the instance recorded in Awake. showPanel finds the
 * controls on first use, fills the combo box with the names, keeps OK disabled until a selection
 * callback fires, and opens the panel. strName and strUID are treated as parallel arrays: the
 * index selected among the names picks the ID sent to the delegate.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class FamilyTransferWidget : MonoBehaviour
    {
        UICombox comboxShaikh;
        GameObject btnOk;
        GameObject btnClose;

        bool bInitControl = false;

        GameObject panel;

        static FamilyTransferWidget _instance = null;
        
        void Awake()
        {
            _instance = transform.GetComponent<FamilyTransferWidget>();
        }

        public static void showWidget(string[] strUID, string[] strName, TransferDelegate callback)
        {
            if (_instance != null)
                _instance.showPanel(strUID, strName, callback);
        }

        public void showPanel(string[] strUID, string[] strName, TransferDelegate callback)
        {
            if(!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            // Without the combo box the panel is not opened at all.
            if (comboxShaikh == null)
                return;

            comboxShaikh.initList(strName, 0, delegate(string strCurrSelect)
            {
                if (btnOk != null)
                {
                    Extends.enableButton(btnOk, true);
                }
            });

            if(btnOk != null)
            {
                // Replaced on every show, so the handler always uses the arrays and the delegate
                // from the latest call.
                UIEventListener.Get(btnOk).onClick = delegate(GameObject go)
                {
                    if(callback != null)
                    {
                        int nIndex = comboxShaikh.getCurrIndex();
                        // Keeps the index inside strUID, e.g. with 3 IDs an index of 5 becomes 2
                        // and -1 becomes 0.
                        nIndex = Mathf.Clamp(nIndex, 0, strUID.Length - 1);
                        callback(strUID[nIndex], true);
                    }
                    // The panel closes after OK whether or not a delegate was given.
                    hidePanel();
                };
                Extends.enableButton(btnOk, false);
            }
            if (panel != null)
                panel.SetActive(true);
        }

        public void hidePanel()
        {
            if (panel != null)
                panel.SetActive(false);
        }

        void initControl()
        {
            panel = Extends.findGameObject(transform, "panel");
            btnOk = Extends.findGameObject(transform, "panel/btnOK");
            btnClose = Extends.findGameObject(transform, "widget/close");

            comboxShaikh = Extends.findScript<UICombox>(transform, "panel/vice_shaikh");

            if(btnClose != null)
            {
                UIEventListener.Get(btnClose).onClick = delegate(GameObject go)
                {
                    hidePanel();
                };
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
    }
}
