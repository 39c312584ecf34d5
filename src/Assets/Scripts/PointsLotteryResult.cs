/*
 * Fills the prize result popup from a PointsLotteryInfo and then activates it. Title, subject and
 * detail are wrapped in NGUI bold markup, "[b]...[-]", and the subject gets a trailing " : ".
 * Whether strText is empty decides whether the text label or an icon sprite is shown.
 */
using UnityEngine;
using System;

namespace SYNEVAN
{
	public class PointsLotteryResult : MonoBehaviour {
		public UISprite spriteBg;
		public UISprite spriteIcon;
		public UISprite spriteIconEx;
		public UILabel labShowTitle;
		public UILabel labSubjectDesc;
		public UILabel labDetailDesc;
		public UILabel labText;
		
		public PointsLotteryResult()
		{
		}
		
		public void showResultWidget(PointsLotteryInfo pli) {
			if (labShowTitle != null) {
				labShowTitle.text = string.Format ("[b]{0}[-]", pli.strShowTitle);
				labShowTitle.MakePixelPerfect();
			}
			
			if (labSubjectDesc != null) {
				labSubjectDesc.text = string.Format ("[b]{0} : [-]", pli.strSubjectDesc);
			}
			
			if (labDetailDesc != null) {
				labDetailDesc.text = string.Format ("[b]{0}[-]", pli.strDetailDesc);
			}
			
			// An empty or null strText hides labText and shows an icon sprite; any text shows
			// labText.
			bool bHasText = !string.IsNullOrEmpty (pli.strText);
			
			if (labText != null) {
				labText.gameObject.SetActive(bHasText);
	
				if (bHasText) {
					labText.text = pli.strText;
				}
			}

			if (spriteBg != null) {
				spriteBg.spriteName = pli.strBgName;
			}
			
			if (spriteIcon != null && spriteIconEx != null) {
				
				// Icon names containing "driver" use spriteIconEx; all others use spriteIcon. When
				// text is present the other sprite is shown instead, and its sprite name is left
				// as it was.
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
			
			gameObject.SetActive (true);
		}

	}
}
