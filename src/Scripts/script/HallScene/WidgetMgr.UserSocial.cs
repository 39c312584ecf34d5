using UnityEngine;

/// <summary>
/// 大厅界面管理: 玩家信息和私聊
/// </summary>
public partial class WidgetMgr
{
    // 私聊界面
    public MyChatDetailScript chatWidget;

    // 玩家信息界面
    public PlayerInfoWidget playerInfoWidget;

    /// <summary>
    /// 显示玩家的信息
    /// </summary>
    public void showPlayerInfo(long nUID)
    {
        playerInfoWidget.setPlayerInfo(false, nUID);
        playerInfoWidget.setPlayerEnemyInfo(false);
        playerInfoWidget.gameObject.SetActive(true);
    }

    /// <summary>
    /// 显示与玩家的私聊, nChatType 为 0 时只能查看
    /// </summary>
    public void showChatWidget(long nUID, int nChatType)
    {
        chatWidget.showMessageView(nUID, nChatType);
    }
}
