/// <summary>
/// 牌局命令号
/// </summary>
public enum MAJIANG_CMD
{
    SC_GAME_USE_PROP = 10006,   // 牌局中使用道具
}
