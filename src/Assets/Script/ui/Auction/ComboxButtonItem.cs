/*
 * One selectable entry of a drop-down list. Clicking it shows a selection marker, darkens its text
 * and notifies a listener object, which can call cancleSelect on the other entries. setItemInfo
 * sets the text and listener and starts the entry unselected.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class ComboxButtonItem : MonoBehaviour
    {
        public UILabel labContent;
        private GameObject eventListen;
        public UISprite spriteSelect;

        // Use this for initialization
        void Start()
        {
            // Needs a UIButton on this object. select is bound by name, so renaming it breaks the
            // click.
            UIButton btnThis = transform.GetComponent<UIButton>();
            EventDelegate selectDelegate = new EventDelegate(this, "select");
            btnThis.onClick.Add(selectDelegate);
        }

        public void setItemInfo(string strContent, GameObject listener)
        {
            if (null != labContent)
            {
                labContent.text = strContent;
            }
            eventListen = listener;
            if (null != spriteSelect)
            {
                spriteSelect.gameObject.SetActive(false);
            }
        }

        public void cancleSelect()
        {
            if (null != spriteSelect)
            {
                spriteSelect.gameObject.SetActive(false);
            }
            if (null != labContent)
            {
                // White is the unselected text colour; select switches to a dark brown.
                labContent.GetComponent<UIWidget>().color = new Color(1, 1, 1);
            }
        }

        public void select()
        {
            if (null != spriteSelect)
            {
                spriteSelect.gameObject.SetActive(true);
            }
            if (null != labContent)
            {
                labContent.GetComponent<UIWidget>().color = new Color(0.31f, 0.14f, 0.02f);
            }
            if (null != eventListen)
            {
                // The listener receives this item through an itemSelectChange method.
                // DontRequireReceiver avoids an error when the listener has no such method.
                eventListen.SendMessage("itemSelectChange", this, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Returns the label text, or an empty string if no label is assigned.
        /// </summary>
        public string getItemContent()
        {
            string strContent = string.Empty;
            if (null != labContent)
            {
                strContent = labContent.text;
            }
            return strContent;
        }
    }
}
