using LitJson;
using UnityEngine;
using YZSocket;
using SYNEVAN;

public class GetMedalInfo
{
    /// <summary>
    /// 用户ID
    /// </summary>
    public int userId = 0;
    /// <summary>
    /// 奖杯类型
    /// </summary>
    public int medalType = 0;
    /// <summary>
    /// 奖杯数量
    /// </summary>
    public int count = 0;

    public Vector3 userPos = new Vector3();
}
