/*
 * Receives the viewRankUserInfo message sent by RankItemInfoMgr rows and opens the assigned player
 * info widget for that user ID, passing false as its first argument.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class RankUserInfo : MonoBehaviour
    {
        public PlayerInfoWidget playerInfoWidget;

        public RankUserInfo()
        {
        }

        void viewRankUserInfo(long nUid)
        {
            if (playerInfoWidget != null)
            {
                playerInfoWidget.setPlayerInfo(false, nUid);
                playerInfoWidget.gameObject.SetActive(true);
            }
        }


    }
}
