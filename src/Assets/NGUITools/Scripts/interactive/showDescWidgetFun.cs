namespace SYNEVAN
{
    /// <summary>
    /// 点击座驾图鉴中的一项时显示座驾说明: 座驾类型ID, 等级, 带颜色的名字
    /// </summary>
    public delegate void showDescWidgetFun(int nID, int nLevel, string strName);
}
