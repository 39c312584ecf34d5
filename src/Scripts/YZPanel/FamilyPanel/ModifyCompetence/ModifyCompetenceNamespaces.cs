// 家族权限修改界面(FamilyModify*Widget)引用的命名空间, 这些界面不用其中的类型
namespace YZNetwork { }
namespace YZNetwork.Send { }
namespace YZNetwork.Handler { }
namespace YZTools { }
namespace YZLogic { }
namespace SYNEVAN.Tools { }
