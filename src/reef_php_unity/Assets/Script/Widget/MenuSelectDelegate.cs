namespace SYNEVAN
{
    /// <summary>
    /// 菜单的一项被点击: nIndex为菜单项的序号(从0开始)
    /// </summary>
    public delegate void MenuSelectDelegate(int nIndex);
}
