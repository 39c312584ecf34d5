-- configure.db: the game's config database in the writable resource folder (Application.persistentDataPath).
-- YZAccessDB creates the file from this script the first time it is needed. Schema only, no rows.
-- Every table and column below is one that the game's SQL names; the file(s) that name it follow each table.

-- 用户邮件 (user/MyMessageDB.cs, Assets/Script/MessageWidget/MessageWidget.cs, client/Assets/Script/PushListener.cs,
-- Assets/vSocketGame/MessageInfo.cs: select * reads uid,msgID,msg in this order; gift,state,sendtime as MyMessageDB's ALTER adds them)
CREATE TABLE IF NOT EXISTS userMessage (
	uid INTEGER,
	msgID INTEGER,
	msg TEXT,
	gift VARCHAR(200),
	state INT,
	sendtime VARCHAR(64)
);

-- 私聊记录 (user/MyMessageDB.Chat.cs: ownid 本人, uid 聊天对象, send 1 为本人发出)
CREATE TABLE IF NOT EXISTS userChat (
	ownid INTEGER,
	uid INTEGER,
	send INTEGER,
	uname TEXT,
	img TEXT,
	sex INTEGER,
	content TEXT,
	sendtime VARCHAR(64)
);

-- 数据库版本 (user/MyMessageDB.cs)
CREATE TABLE IF NOT EXISTS dbver (
	ver INT
);

-- 登录奖励 (Assets/Scripts/Game/YZ_UI/widgets/LoginInfoMgr.cs: insert values(uid,last,day,getPrize,getVipPrize,lastVip))
CREATE TABLE IF NOT EXISTS loginPrize (
	uid INTEGER,
	last INTEGER,
	day INTEGER,
	getPrize INTEGER,
	getVipPrize INTEGER,
	lastVip INTEGER
);

-- 家族聊天 (client/Assets/Script/PushListener.cs insert of 10 values, Assets/RoyalCasino/Scripts/FamilyChatWidget.cs,
-- Scripts/UI/Home/FamilyHomeWidget.cs, UserCanvas/.../FamilyMemberManagerWidget.cs, SYNEVAN/FamilyRecruitWidget.cs)
CREATE TABLE IF NOT EXISTS family_chat (
	send_time TEXT,
	uid TEXT,
	icon TEXT,
	sex INTEGER,
	name TEXT,
	viplevel INTEGER,
	content TEXT,
	status INTEGER,
	ownid INTEGER,
	read INTEGER
);

-- 家族广播 (client/Assets/Script/PushListener.cs insert of 5 values, Assets/RoyalCasino/Scripts/FamilyChatWidget.cs, and the family deletes above)
CREATE TABLE IF NOT EXISTS family_broadcast (
	send_time TEXT,
	content TEXT,
	state INTEGER,
	id INTEGER,
	ownid INTEGER
);

-- 家族申请 (client/Assets/Script/PushListener.cs insert of 8 values, SYNEVAN/MemberApplyWidget.cs, and the family deletes above)
CREATE TABLE IF NOT EXISTS family_apply (
	id INTEGER,
	uid TEXT,
	name TEXT,
	icon TEXT,
	sex INTEGER,
	[level] INTEGER,
	[time] TEXT,
	ownid INTEGER,
	PRIMARY KEY (id, ownid)
);

-- 用户礼物 (reference/.../Backpack/AssetsInfo.cs, wellatix_old/.../BackpackGiftItem.cs, Resources/Scripts/GiftWidget.cs, Scripts/UI/Home/FamilyHomeWidget.cs)
CREATE TABLE IF NOT EXISTS user_gift (
	uid INTEGER,
	gift_id INTEGER,
	gift_num INTEGER,
	PRIMARY KEY (uid, gift_id)
);

-- 用户道具 (reference/.../Backpack/AssetsInfo.cs, Assets/cs_script/_yzqp/Scene/Scene_hall/PropsWidget.cs)
CREATE TABLE IF NOT EXISTS user_prop (
	uid INTEGER,
	prop_id INTEGER,
	prop_num INTEGER,
	PRIMARY KEY (uid, prop_id)
);

-- 新消息提示状态 (Assets/Scripts/TipsStateInfo.cs)
CREATE TABLE IF NOT EXISTS tips_state (
	uid INTEGER,
	cid INTEGER,
	other INTEGER,
	state INTEGER,
	PRIMARY KEY (uid, cid, other)
);

-- 积分抽奖活动 (Assets/Scripts/PointsLotteryScrollView.cs)
CREATE TABLE IF NOT EXISTS points_lottery (
	id INTEGER,
	name TEXT,
	[desc] TEXT,
	bg TEXT,
	icon TEXT,
	text TEXT,
	show_title TEXT
);

-- 公告 (code/csharp/Client/NoticeWidget.cs)
CREATE TABLE IF NOT EXISTS notice (
	id INTEGER,
	title TEXT,
	content TEXT,
	comment INTEGER,
	[start] TEXT,
	[end] TEXT,
	orderid INTEGER
);

-- 座驾 (Assets/GameMain/ModelScript/DriverInfo.cs, Assets/NGUITools/Scripts/interactive/DriverDescList.cs, ol/new/Dll/script/driver/DriverScript.cs, Assets/Scripts/TaskInfo.cs)
CREATE TABLE IF NOT EXISTS driver (
	id INTEGER,
	name TEXT,
	[type] INTEGER,
	[level] INTEGER,
	audiotype INTEGER,
	gametax INTEGER,
	gifttax INTEGER,
	tradetax INTEGER
);

-- 家族等级 (AlteRix/Assets/Scripts/GameUI/FamilyUI/FamilyWidget.cs)
CREATE TABLE IF NOT EXISTS family (
	[level] INTEGER,
	num INTEGER,
	donate INTEGER,
	honour INTEGER,
	crystal INTEGER,
	plane INTEGER
);

-- 家族等级说明 (AlteRix/.../FamilyWidget.cs, Assets/Scripts/Family/FamilyAboutWidget.cs)
CREATE TABLE IF NOT EXISTS family_about_level (
	id INTEGER,
	[level] TEXT,
	content TEXT
);

-- 家族勋章 (Assets/Scripts/Family/FamilyMedalTips.cs)
CREATE TABLE IF NOT EXISTS family_medal (
	id INTEGER,
	[level] INTEGER,
	title TEXT,
	sub_title TEXT,
	[desc] TEXT
);

-- 礼物 (Assets/Script/ui/Auction/ChooseGiftToPlayerWidget.cs, reference/.../Backpack/AssetsInfo.cs, wellatix_old/.../BackpackGiftItem.cs)
CREATE TABLE IF NOT EXISTS gift (
	id INTEGER,
	name TEXT,
	buy_price INTEGER,
	icon TEXT
);

-- 道具 (reference/.../Backpack/AssetsInfo.cs, wellatix_old/.../BackpackPropItem.cs)
CREATE TABLE IF NOT EXISTS props (
	id INTEGER,
	name TEXT,
	[desc] TEXT,
	iconid INTEGER
);

-- 金币商城 (Assets/Scripts/YZGame/Mall/GoldShopWidget.cs, Assets/Script/game/rechargeWidgetScript.cs)
CREATE TABLE IF NOT EXISTS shop_gold (
	crystal INTEGER,
	gold INTEGER,
	pregold INTEGER
);

-- 勋章商城 (Assets/Script/MessageWidget/MedalShopWidget.cs)
CREATE TABLE IF NOT EXISTS shop_medal (
	id INTEGER,
	copper INTEGER,
	silver INTEGER,
	gold INTEGER,
	resid INTEGER,
	[type] INTEGER
);

-- 积分商城 (Assets/cs_script/_yzqp/Scene/Scene_hall/PointsShopWidget.cs)
CREATE TABLE IF NOT EXISTS shop_points (
	id INTEGER,
	price INTEGER,
	resid INTEGER,
	[type] INTEGER
);

-- 道具商城 (Assets/cs_script/_yzqp/Scene/Scene_hall/PropsShopWidget.cs)
CREATE TABLE IF NOT EXISTS shop_props (
	id INTEGER,
	price INTEGER,
	resid INTEGER
);

-- VIP特权 (Classes/Widget/VipRewardWidgetScript.cs, Assets/Scripts/UserInfo/UserInfo.cs)
CREATE TABLE IF NOT EXISTS vip (
	vip_level INTEGER,
	day_gold INTEGER,
	day_points INTEGER,
	bank_limit INTEGER,
	friend_limit INTEGER
);

-- 签到奖励 (Scripts/SignInWidget.cs)
CREATE TABLE IF NOT EXISTS prize (
	times INTEGER,
	[type] INTEGER,
	num INTEGER
);

-- 快速充值 (Scripts/NGUI/Script/Widget/QuickRechargeWidget.cs)
CREATE TABLE IF NOT EXISTS quick_recharge (
	need INTEGER,
	get INTEGER,
	free_driver TEXT,
	free_gold TEXT
);

-- 任务 (Assets/Scripts/TaskInfo.cs)
CREATE TABLE IF NOT EXISTS task (
	task_id INTEGER,
	task_name TEXT,
	prizes INTEGER,
	detail TEXT,
	task_type INTEGER,
	driver INTEGER
);

-- 成就任务各档 (Assets/Scripts/TaskInfo.cs: condition,prize,desc_id are unqualified in a join with task; placed here as per-grade values)
CREATE TABLE IF NOT EXISTS achieve_task (
	task_id INTEGER,
	grade INTEGER,
	condition TEXT,
	prize INTEGER,
	desc_id INTEGER,
	driver INTEGER
);

-- 任务描述格式 (Assets/Scripts/TaskInfo.cs)
CREATE TABLE IF NOT EXISTS [desc] (
	id INTEGER,
	task_desc TEXT
);

-- 成就任务档数上限 (Assets/Scripts/TaskInfo.cs)
CREATE TABLE IF NOT EXISTS grade_limit (
	task_id INTEGER,
	max_limit INTEGER
);
