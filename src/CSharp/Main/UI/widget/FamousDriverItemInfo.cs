using UnityEngine;

/// <summary>
/// 名赛赛车出售信息
/// </summary>
public class FamousDriverItemInfo
{
    public int m_nDriverID;//出售赛车ID
    public long m_nSellNum;//出售赛车数量

    public FamousDriverItemInfo()
    {

    }
}
