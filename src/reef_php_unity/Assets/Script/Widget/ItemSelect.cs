namespace SYNEVAN
{
    /// <summary>
    /// 下拉列表的一项被点击: item为被点的项, bChange表示选中项是否改变
    /// </summary>
    public delegate void ItemSelect(UIComboxItem item, bool bChange);
}
