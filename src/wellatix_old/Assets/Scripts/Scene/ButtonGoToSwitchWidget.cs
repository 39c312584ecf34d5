/*
 * Makes the UIButton on the same GameObject hide an optional widget and then tell a SwitchWidget
 * to show and switch to page indexToGo. Start registers the handler by name, so the method name
 * must stay as is.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class ButtonGoToSwitchWidget : MonoBehaviour
    {
        public int indexToGo = 0;
        public SwitchWidget switchWidget = null;
        public GameObject hideWidget = null;

        void Start()
        {
            EventDelegate ev = new EventDelegate(this, "showAndSwitchTo");
            GetComponent<UIButton>().onClick.Add(ev);
        }

        void showAndSwitchTo()
        {
            if (hideWidget != null)
            {
                hideWidget.SetActive(false);
            }

            if (switchWidget != null)
            {
                switchWidget.showAndSwitchTo(indexToGo);
            }
        }
    };
}
