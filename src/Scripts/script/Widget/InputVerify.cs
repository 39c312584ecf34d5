/*
 * Sends eventListener the getFocus method name once when NGUI selects this object, and the funName
 * method name once when the selection moves away. textVerify strips double quotes from the UIInput
 * on the same object.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class InputVerify : MonoBehaviour
    {
        public string funName = "inputLostFocus";
        public string getFocus = "inputGetFocus";
        public GameObject eventListener;
        private bool bStartInput;
        private bool bLostFocus = true;

        /// <summary>
        /// bLostFocus limits getFocus to once per selection, and bStartInput lets funName fire only
        /// after a selection; both then reset. If eventListener is null when the selection ends,
        /// bStartInput stays true.
        /// </summary>
        void Update()
        {
            if (UICamera.selectedObject == this.gameObject)
            {
                bStartInput = true;
                if (eventListener != null && bLostFocus && getFocus!= null)
                {
                    bLostFocus = false;
                    eventListener.SendMessage(getFocus, SendMessageOptions.DontRequireReceiver);
                }
                return;
            }
            if (bStartInput && eventListener != null && funName != null)
            {
                eventListener.SendMessage(funName, SendMessageOptions.DontRequireReceiver);
                bLostFocus = true;
                bStartInput = false;
         
            }
           
        }

        public void textVerify()
        {
            UIInput input = GetComponent<UIInput>();
            if (input == null)
            {
                return;
            }
            string value = input.value;
            if (!string.IsNullOrEmpty(value))
            {
                // For example, ab"c becomes abc. The value is written back only when it is
                // non-empty.
                value = value.Replace("\"",string.Empty);    
                input.value = value;      
            }
        }
    }
}
