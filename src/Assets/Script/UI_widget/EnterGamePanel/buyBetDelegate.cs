/// <summary>
/// 购买彩票的回调: 玩法(牌型), 数量
/// </summary>
public delegate void buyBetDelegate(int nMode, int nNum);
