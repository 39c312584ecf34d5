/*
 * Fills one activity row's labels from a 1-based activity id. When its button is clicked, it
 * passes that id up the hierarchy to whichever parent handles executeActivity.
 */
using UnityEngine;

namespace SYNEVAN{
	public class ActivityInfoMgr : MonoBehaviour {
		
		//==============UI
		public UILabel labDesc;
		public UILabel labExcute;
		//=============变量
		private int m_nActivityID;
		private string[] descText = {"今日奖励还未领取","赢黄钻计时赛己开始","充值有礼，海量黄钻疯狂送"};
		private string[] buttonText ={"立即领取","立即参与","立即充值"};
		//=============函数
		public void setActivityInfo(int nActivityID, bool bLastOne)
		{
			if(labDesc != null){
				// Ids 1 to 3 map to the three entries of descText and buttonText.
				labDesc.text = descText[nActivityID - 1];
			}
			if(labExcute != null){
				labExcute.text = "[b]" + buttonText[nActivityID - 1] + "[-]";
			}
			m_nActivityID = nActivityID;
		}
		
		public void buttonClicked()
		{
			gameObject.SendMessageUpwards("executeActivity", m_nActivityID, SendMessageOptions.DontRequireReceiver);
		}
	}
}
