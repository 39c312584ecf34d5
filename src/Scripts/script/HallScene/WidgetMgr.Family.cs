using SYNEVAN;

/// <summary>
/// 大厅界面管理: 家族界面
/// </summary>
public partial class WidgetMgr
{
    // 家族界面
    public FamilyWidget familyWidget;

    public bool getFamilyWidgetActive()
    {
        return familyWidget.gameObject.activeInHierarchy;
    }
}
