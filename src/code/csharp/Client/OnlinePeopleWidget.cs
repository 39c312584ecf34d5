/*
 * Shows a count as four single-digit labels, with labNum1 as the thousands digit and labNum4 as
 * the units digit. Start resets every label to "0". setOnlineNum splits the number with division
 * and modulo, and fills any higher digit the number lacks with "0", so the display is always four
 * digits wide.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class OnlinePeopleWidget : MonoBehaviour {

		public string RoomID;
        public UILabel labNum1;
        public UILabel labNum2;
        public UILabel labNum3;
        public UILabel labNum4;
		// Use this for initialization
		void Start () {
            labNum1.text = "0";
            labNum2.text = "0";
            labNum3.text = "0";
            labNum4.text = "0";
		}
		
		// Update is called once per frame
		void Update () {

		}
        /// <summary>
        /// Nested checks fill digits from the units up. For example, 307 gives labNum4 "7", labNum3
        /// "0", labNum2 "3" and labNum1 "0". Counts above 9999 show only their last four digits, so
        /// 12345 appears as 2345.
        /// </summary>
        public void setOnlineNum(int nTotalNum)
        {
            if (nTotalNum > 0)
            {
                labNum4.text = (nTotalNum % 10).ToString();
                if (nTotalNum >= 10)
                {
                    labNum3.text = ((nTotalNum / 10) % 10).ToString();
                    if (nTotalNum >= 100)
                    {
                        labNum2.text = ((nTotalNum / 100) % 10).ToString();
                        if (nTotalNum >= 1000)
                        {
                            labNum1.text = ((nTotalNum / 1000) % 10).ToString();
                        }
                        else
                        {
                            labNum1.text = "0";
                        }
                    }
                    else
                    {
                        labNum1.text = "0";
                        labNum2.text = "0";
                    }
                }
                else
                {
                    labNum1.text = "0";
                    labNum2.text = "0";
                    labNum3.text = "0";
                }
            }
            else
            {
                // A count of zero or below sets all four labels to "0".
                labNum1.text = "0";
                labNum2.text = "0";
                labNum3.text = "0";
                labNum4.text = "0";
            }
        }
	}
}
