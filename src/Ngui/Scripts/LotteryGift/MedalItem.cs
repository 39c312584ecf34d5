using UnityEngine;

namespace SYNEVAN {
    /// <summary>
    ///Describes the medal item.  
    /// </summary>
    public class MedalItem {
        public int id;							// 兑换物品id
        public long copper;					// 铜章
        public long silver;					    // 银章
        public long gold;						// 金章
        public int resId;						// 资源id
        public int resType;                     // 类型(0,话费,1,mp3,2,mp4,3,钻石，4,道具（会议室、改名卡、游戏中使用的道具）5：实物,6金币,7兑换券,8道具（路灯）)
    }
}
