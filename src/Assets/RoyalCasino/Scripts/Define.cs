namespace SYNEVAN
{
    /// <summary>
    /// 家族勋章定义
    /// </summary>
    public class Define
    {
        /// <summary>
        /// 勋章类型
        /// </summary>
        public enum MedalType
        {
            kNone = 0,
            kWorldCup = 1,      // 世界杯
            kEuropeCup = 2,     // 欧洲杯
        }

        /// <summary>
        /// 勋章状态
        /// </summary>
        public enum MedalState
        {
            kNoActive = 0,      // 未获得
            kActive = 1,        // 已获得
        }
    }
}
