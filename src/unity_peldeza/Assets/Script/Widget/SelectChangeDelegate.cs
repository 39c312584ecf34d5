namespace SYNEVAN
{
    /// <summary>
    /// 下拉列表的选中项改变: strContent为选中项的内容
    /// </summary>
    public delegate void SelectChangeDelegate(string strContent);
}
