/*
 * Two-state toggle button: each click flips leftOn, shows left or right to match, then sends
 * funName with the new leftOn value to each non-null listener.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class StateButton : MonoBehaviour
    {
        public GameObject left;
        public GameObject right;

        public GameObject[] listener;

        public bool leftOn = true;
        public string funName = "OnValueChange";

        void Start()
        {
            // beClicked is bound by name through an NGUI EventDelegate, so the object needs a
            // UIButton; the initial leftOn state is applied at once.
            EventDelegate eventDelegate = new EventDelegate(this, "beClicked");
            transform.GetComponent<UIButton>().onClick.Add(eventDelegate);

            updateButtonState();
        }

        public void beClicked()
        {
            leftOn = !leftOn;
            updateButtonState();
            notifyListener();
        }

        private void notifyListener()
        {
            foreach (GameObject go in listener)
            {
                if (go != null)
                {
                    go.SendMessage(funName, leftOn, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void updateButtonState()
        {
            if (left != null)
            {
                left.SetActive(leftOn);
            }

            if (right != null)
            {
                right.SetActive(!leftOn);
            }
        }
    }
}
