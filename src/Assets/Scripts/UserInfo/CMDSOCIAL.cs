namespace SYNEVAN
{
    /// <summary>
    /// 社交的命令号
    /// </summary>
    public enum CMDSOCIAL
    {
        GET_TREASURE_RANK = 5008,   // 财富排名与胜场排名
    }
}
