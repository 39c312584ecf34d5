/*
 * String keys for fields in the family protocol's JSON messages.
 */
namespace SYNEVAN
{
    /// <summary>
    /// 家族协议的数据字段名
    /// </summary>
    public class ProtoConsts
    {
        public const string kCmdCode = "code";                      // 返回码
        public const string kCmdUid = "uid";                        // 用户ID
        public const string kCmdUser = "user";                      // 用户信息
        public const string kCmdGifts = "gifts";                    // 礼物列表
        public const string kCmdGiftID = "id";                      // 礼物ID
        /// <summary>
        /// Same string as kCmdFamilyDonateNum; both read or write the "num" key, in different
        /// messages.
        /// </summary>
        public const string kCmdGiftNum = "num";                    // 礼物数量
        public const string kCmdGiftFamilyPlane = "plane";          // 大飞机数量
        public const string kCmdFamilyId = "fid";                   // 家族ID
        public const string kCmdFamilyResults = "results";          // 家族信息
        public const string kCmdFamilyName = "fname";               // 家族名
        public const string kCmdFamilyPrefix = "prefix";            // 家族前缀
        /// <summary>
        /// Same string as kCmdFamilyDescript; the two names only separate request use from reply
        /// use, so editing one string alone would make request and reply keys differ.
        /// </summary>
        public const string kCmdFamilyManifesto = "descript";       // 家族宣言(请求)
        public const string kCmdFamilyDescript = "descript";        // 家族宣言(返回)
        public const string kCmdFamilyHonor = "honor";              // 家族荣誉
        public const string kCmdFamilyDonateNum = "num";            // 捐献的荣誉点
        /// <summary>
        /// Distinct from the "num" key sent with a donation; this one holds the points that were
        /// accepted.
        /// </summary>
        public const string kCmdFamilyCount = "count";              // 捐献成功的荣誉点
        public const string kCmdFamilyMedalId = "medal";            // 勋章ID
        public const string kCmdFamilyMedalLevel = "level";         // 勋章等级
        public const string kCmdFamilyManagerName = "nickname";     // 族长/副族长昵称
        public const string kCmdFamilyManagerVipLevel = "viplevel"; // 族长/副族长VIP等级
    }
}
