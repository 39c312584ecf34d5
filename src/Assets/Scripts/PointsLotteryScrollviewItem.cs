/*
 * Binds one prize record to a reel cell. Text and icon visibility follow the same rule as the
 * result popup, but without bold markup or a title.
 */
using UnityEngine;
using System;

namespace SYNEVAN
{
	public class PointsLotteryScrollviewItem : MonoBehaviour {
		public UILabel labSubjectDesc;
		public UILabel labDetailDesc;
		public UISprite spriteBg;
		public UISprite spriteIcon;
		public UISprite spriteIconEx;
		public UILabel labText;
		
		/// <summary>
		/// The prize record's nID, copied in setItemInfo.
		/// </summary>
		public int nID = 0;
		
		public PointsLotteryScrollviewItem()
		{
		}
		
		public void setItemInfo(PointsLotteryInfo pli) {
			this.nID = pli.nID;
			
			if (labSubjectDesc != null) {
				labSubjectDesc.text = pli.strSubjectDesc;
			}
			
			if (labDetailDesc != null) {
				labDetailDesc.text = pli.strDetailDesc;
			}
			
			if (spriteBg != null) {
				spriteBg.spriteName = pli.strBgName;
			}
			
			bool bHasText = !string.IsNullOrEmpty(pli.strText);
			
			if (spriteIcon != null && spriteIconEx != null) {
				
				// Icon names containing "driver" use spriteIconEx and all others use spriteIcon.
				// Non-empty text swaps in the other sprite and shows labText instead.
				if (pli.strIconName.Contains("driver")) {
					spriteIconEx.gameObject.SetActive(!bHasText);
					spriteIcon.gameObject.SetActive(bHasText);
					
					if (!bHasText) {
						spriteIconEx.spriteName = pli.strIconName;
					}
				} else {
					spriteIcon.gameObject.SetActive(!bHasText);
					spriteIconEx.gameObject.SetActive(bHasText);
					
					if (!bHasText) {
						spriteIcon.spriteName = pli.strIconName;
					}
				}
			}
			
			if (labText != null) {
				labText.gameObject.SetActive(bHasText);
				
				if (bHasText) {
					labText.text = pli.strText;
				}
			}
		}
	}
}
