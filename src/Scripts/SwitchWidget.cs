/*
 * Tab controller: each UIToggle in switchList shows the widget at the same index in widgetList and
 * hides the previous one. Start wires tab clicks and selects startIndex. showAndSwitchTo opens
 * this object on a chosen tab, with a flag that stops Start from overriding it.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class SwitchWidget : MonoBehaviour
    {
        public UIToggle[] switchList;
        public GameObject[] widgetList;
        public int startIndex = 0;
        private GameObject currWidget;

        public bool bSwitchToFirstIndex = false;

        private bool bShowAndSwitchTo = false;

        void Start()
        {
            // Wiring stops at the first null toggle or toggle without a UIButton, so later tabs
            // get no handler; each delegate binds that tab's widget and toggle by position to
            // switchClicked's go and tog.
            for (int i = 0; i < switchList.Length; ++i)
            {
                if (switchList[i] == null)
                {
                    break;
                }

                UIButton button = switchList[i].GetComponent<UIButton>();

                if (button == null)
                {
                    break;
                }

                EventDelegate eventDelegate = new EventDelegate(this, "switchClicked");
                eventDelegate.parameters[0] = new EventDelegate.Parameter(widgetList[i], "des");
                eventDelegate.parameters[1] = new EventDelegate.Parameter(switchList[i], "tab");

                button.onClick.Add(eventDelegate);

            }

            // When showAndSwitchTo activated the object, the tab it chose stays; the flag is
            // cleared here because Start runs only once.
            if (!bShowAndSwitchTo)
            {
                switchToWidget(startIndex);
            }
            bShowAndSwitchTo = false;
        }

        void OnEnable()
        {
            if (bSwitchToFirstIndex)
            {
                switchToWidget(startIndex);
            }
        }

        private void switchClicked(GameObject go, UIToggle tog)
        {
            // Clicking the open tab does nothing; a null target hides the current widget but
            // leaves currWidget pointing at it.
            if (currWidget == go)
            {
                return;
            }
            if (currWidget != null)
            {
                currWidget.SetActive(false);
            }
            if (go != null)
            {
                go.SetActive(true);
                currWidget = go;
                tog.SendMessage("tabWasCheck", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void switchToWidget(int nIndex)
        {
            // Out-of-range indexes are ignored, e.g. 3 with three tabs; toggle values are set
            // directly and marked dirty, and only the chosen tab gets tabWasCheck.
            if (nIndex < 0 || nIndex >= switchList.Length || nIndex >= widgetList.Length)
            {
                return;
            }

            for (int i = 0; i < switchList.Length; ++i)
            {
                if (switchList[i] == null)
                {
                    break;
                }

                bool bState = i == nIndex;
                switchList[i].value = bState;
                NGUITools.SetDirty(switchList[i]);

                if (bState)
                {
                    switchList[i].SendMessage("tabWasCheck", null, SendMessageOptions.DontRequireReceiver);
                }
            }

            for (int i = 0; i < widgetList.Length; ++i)
            {
                if (widgetList[i] == null)
                {
                    break;
                }

                widgetList[i].SetActive(i == nIndex);
            }

            currWidget = widgetList[nIndex];
        }

        /// <summary>
        /// On first activation Start runs after this call returns, so the flag keeps Start from
        /// replacing nIndex with startIndex.
        /// </summary>
        public void showAndSwitchTo(int nIndex)
        {
            bShowAndSwitchTo = true;
            gameObject.SetActive(true);
            switchToWidget(nIndex);
        }
    };
}
