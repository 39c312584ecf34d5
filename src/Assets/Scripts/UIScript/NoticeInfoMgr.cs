/*
 * Fills one notice entry in the UI with a title and content and stretches its bottom edge to fit
 * them. Awake caches the child transforms once, and setNoticeInfo then measures the content label
 * and anchors the widget's bottom to the given target by the total height.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class NoticeInfoMgr : MonoBehaviour 
	{
        private Transform labContent = null;
        private Transform splitLine = null;
        private Transform labTitle = null;
		// Use this for initialization
		void Awake () 
        {
            if (labContent == null)
            {
                // Children are looked up by name; any that are missing stay null and are skipped
                // in setNoticeInfo.
                labContent = transform.FindChild("content");
            }
            if (splitLine == null)
            {
                splitLine = transform.FindChild("split_line");
            }
            if (labTitle == null)
            {
                labTitle = transform.FindChild("title");
            }
		}
		
		void Start () 
        {
		
		}
		
		// Update is called once per frame
		void Update () 
        {
		
		}

        public void setNoticeInfo(string strTitle,string strContent,GameObject target)
        {
            float height = 0;
            if (labContent != null)
            {
                labContent.GetComponent<UILabel>().text = strContent;
                labContent.GetComponent<UILabel>().MakePixelPerfect();
                height = labContent.GetComponent<UILabel>().localSize.y;
            }
            
            if (labTitle != null)
            {
                labTitle.GetComponent<UILabel>().text = strTitle;
                labTitle.GetComponent<UILabel>().MakePixelPerfect();
                // The title adds a fixed 45 units instead of a measured height.
                height += 45;
            }

            UIWidget widget = transform.GetComponent<UIWidget>();
            // Example: content height 120 with a title gives an offset of -165 below the target.
            widget.bottomAnchor.SetVertical(target.transform, -height);
        }
	}
}
