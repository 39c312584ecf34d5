/*
 * Shows the online player count on four hall room entries. On first enable it finds one
 * OnlinePeopleWidget under each room's child path. While the object is enabled, it registers one
 * handler per OnlineType with OnlineNumTimer, and each handler passes the total it receives to its
 * matching widget. Disabling removes the same handlers.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 房间人数管理
    /// </summary>
    public class RoomOnlineNum : MonoBehaviour 
    {
        private OnlinePeopleWidget btnPrimary = null;
        private OnlinePeopleWidget btnMiddle = null;
        private OnlinePeopleWidget btnRegal = null;
        private OnlinePeopleWidget btnLottery = null;

        private bool bInitControl = false;

		void initControl()
		{
			btnPrimary = Extends.findScript<OnlinePeopleWidget>(this.transform, "room_primary/onlinePeople");
			btnMiddle = Extends.findScript<OnlinePeopleWidget>(this.transform, "room_adv/onlinePeople");
			btnRegal = Extends.findScript<OnlinePeopleWidget>(this.transform, "room_regal/onlinePeople");
            btnLottery = Extends.findScript<OnlinePeopleWidget>(this.transform, "ticket/onlinePeople");
		}

		void OnEnable()
		{
			// OnEnable runs every time the object is activated again, so this flag limits the
			// child lookups to the first activation.
			if (!bInitControl)
			{
				initControl();
				bInitControl = true;
			}

			OnlineNumTimer.addOnlineListener(OnlineType.kPrimary, updatePrimaryNum);
			OnlineNumTimer.addOnlineListener(OnlineType.kHallMiddle, updateMiddleNum);
			OnlineNumTimer.addOnlineListener(OnlineType.kHallRegal, updateRegalNum);
			OnlineNumTimer.addOnlineListener(OnlineType.kHallLottery, updateLotteryNum);
		}

		void OnDisable()
		{
			// These pass the same method groups used in OnEnable. Delegates built from the same
			// instance method compare equal, so this removes exactly the handlers added there, and
			// a disabled panel stops receiving counts.
			OnlineNumTimer.removeOnlineListener(OnlineType.kPrimary, updatePrimaryNum);
			OnlineNumTimer.removeOnlineListener(OnlineType.kHallMiddle, updateMiddleNum);
			OnlineNumTimer.removeOnlineListener(OnlineType.kHallRegal, updateRegalNum);
			OnlineNumTimer.removeOnlineListener(OnlineType.kHallLottery, updateLotteryNum);
		}

		void updatePrimaryNum(int nTotal)
		{
            // A widget left null by the lookup is skipped rather than dereferenced.
            if (btnPrimary != null)
            {
			    btnPrimary.setOnlineNum(nTotal);
            }
		}

		void updateMiddleNum(int nTotal)
		{
            if (btnMiddle != null)
            {
			    btnMiddle.setOnlineNum(nTotal);
            }
		}

		void updateRegalNum(int nTotal)
		{
            if (btnRegal != null)
            {
			    btnRegal.setOnlineNum(nTotal);
            }
		}

        void updateLotteryNum(int nTotal)
        {
            if (btnLottery != null)
            {
                btnLottery.setOnlineNum(nTotal);
            }
        }


		void Start () 
		{

		}
		
		void Update () 
		{
	
		}
	}
}
