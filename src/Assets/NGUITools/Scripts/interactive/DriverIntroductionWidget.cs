/*
 * Fills one panel with a driver's background sprite, icon sprite, colored name and description,
 * then shows it. The three entry points differ only in where the level comes from and in the
 * auction label. showIntroductionWidget looks the level up and shows whether the driver can be
 * auctioned. The three-argument showDriverDescWidget uses the level passed in and hides the
 * auction label, and the one-argument overload looks the level up and also hides it. Every widget
 * reference is null-checked, so a missing one is just skipped.
 */
using Mono.Data.Sqlite;
using UnityEngine;

namespace SYNEVAN
{
    public class DriverIntroductionWidget : MonoBehaviour
    {
        public UISprite spriteDriverBg;
        public UISprite spriteDriver;
        public UILabel labAuctionState;
        public UILabel labName;
        public UILabel labDesc;
        public GameObject auctionStateBg;

        /// <summary>
        /// When bHasLimit is true the label shows the not-auctionable text, otherwise the
        /// auctionable text. Only this path makes the auction background visible.
        /// </summary>
        public void showIntroductionWidget(int nDriverSotrID, bool bHasLimit)
        {
            SYNEVAN.DriverInfo di = SYNEVAN.DriverInfo.getInstance();
            int nLevel = di.GetDriverLevel(nDriverSotrID);

            if (spriteDriverBg != null)
            {
                // Sprite names are driver_bg plus the level and driver plus the type id, the same
                // scheme DriverItem uses. An unknown id gets driver_bg1 through the level default.
                spriteDriverBg.spriteName = string.Format("driver_bg{0}", nLevel);
            }

            if (spriteDriver != null)
            {
                spriteDriver.spriteName = string.Format("driver{0}", nDriverSotrID);
            }

            if (auctionStateBg != null)
            {
                auctionStateBg.SetActive(true);
            }

            if (labAuctionState != null)
            {
                labAuctionState.enabled = true;
                labAuctionState.text = bHasLimit == true ? "不可拍卖" : "可拍卖";
            }

            if (labName != null)
            {
                labName.text = di.getDriverNameWithColor(nDriverSotrID);
            }

            if (labDesc != null)
            {
                // The level line comes first, then the lines from DriverInfo.getDriverDesc; an
                // empty description leaves only the level line.
                labDesc.text = string.Format("座驾等级: {0} \n{1}", nLevel, di.getDriverDesc(nDriverSotrID));
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// This overload matches the callback DriverDescList hands to each list row, and it uses
        /// the caller's level instead of querying it.
        /// </summary>
        public void showDriverDescWidget(int nID, int nLevel, string strName)
        {
            SYNEVAN.DriverInfo di = SYNEVAN.DriverInfo.getInstance();

            if (spriteDriverBg != null)
            {
                spriteDriverBg.spriteName = string.Format("driver_bg{0}", nLevel);
            }

            if (spriteDriver != null)
            {
                spriteDriver.spriteName = string.Format("driver{0}", nID);
            }

            if (auctionStateBg != null)
            {
                auctionStateBg.SetActive(false);
            }

            if (labAuctionState != null)
            {
                labAuctionState.enabled = false;
            }

            if (labName != null)
            {
                // The colored name is looked up again from the id rather than taken from strName.
                labName.text = di.getDriverNameWithColor(nID);
            }

            if (labDesc != null)
            {
                labDesc.text = string.Format("座驾等级: {0} \n{1}", nLevel, di.getDriverDesc(nID));
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// For callers that have only the type id; it costs one extra level query compared with the
        /// three-argument overload.
        /// </summary>
        public void showDriverDescWidget(int nDriverSotrID)
        {
            SYNEVAN.DriverInfo di = SYNEVAN.DriverInfo.getInstance();
            int nLevel = di.GetDriverLevel(nDriverSotrID);

            if (spriteDriverBg != null)
            {
                spriteDriverBg.spriteName = string.Format("driver_bg{0}", nLevel);
            }

            if (spriteDriver != null)
            {
                spriteDriver.spriteName = string.Format("driver{0}", nDriverSotrID);
            }

            if (auctionStateBg != null)
            {
                auctionStateBg.SetActive(false);
            }

            if (labAuctionState != null)
            {
                labAuctionState.enabled = false;
            }

            if (labName != null)
            {
                labName.text = di.getDriverNameWithColor(nDriverSotrID);
            }

            if (labDesc != null)
            {
                labDesc.text = string.Format("座驾等级: {0} \n{1}", nLevel, di.getDriverDesc(nDriverSotrID));
            }

            // The panel is shown last, after every field is filled.
            gameObject.SetActive(true);
        }
    }
}
