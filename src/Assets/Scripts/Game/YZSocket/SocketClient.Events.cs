using System;

namespace YZSocket
{
    public partial class SocketClient
    {
        /// <summary>
        /// These events are raised only from raise(), since a C# event can be invoked only inside
        /// its declaring class. Handlers sharing one event must check msg.cid themselves.
        /// </summary>
        public event Constant.CallBack_Assets_Delegate CallBack_Assets_Event;
        public event Constant.CallBack_Delete_Driver_Delegate CallBack_Delete_Driver_Event;
        public event Constant.CallBack_Driver_Auction_Delegate CallBack_Driver_Auction_Event;
        public event Constant.CallBack_Driver_Shop_Delegate CallBack_Driver_Shop_Event;
        public event Constant.CallBack_Enemy_Delegate CallBack_Enemy_Event;
        /// <summary>
        /// Raised for cid 10000, the join-room reply.
        /// </summary>
        public event Constant.CallBack_Enter_Room_Delegate CallBack_Exchange_Enter_Room_Event;
        public event Constant.CallBack_Exchange_points_Delegate CallBack_Exchange_Points_Event;
        public event Constant.CallBack_Family_Rank_Delegate CallBack_Family_Rank_Event;
        public event Constant.CallBack_Friend_Apply_Delegate CallBack_Friend_Apply_Event;
        public event Constant.CallBack_Friend_Delegate CallBack_Friend_Event;
        public event Constant.CallBack_game_Delegate CallBack_game_Event;
        public event Constant.CallBack_Get_Crystal_Game_State_Delegate CallBack_Get_Crystal_Game_State_Event;
        public event Constant.CallBack_Get_Driver_Data_Delegate CallBack_Get_Driver_Data_Event;
        public event Constant.CallBack_Get_Goldmine_Delegate CallBack_Get_Goldmine_Event;
        public event Constant.CallBack_Get_Message_Gift_Delegate CallBack_Get_Message_Gift_Event;
        public event Constant.CallBack_Get_Points_Lottery_List_Delegate CallBack_Get_Points_Lottery_List_Event;
        public event Constant.CallBack_Get_Rank_List_Delegate CallBack_Get_Rank_List_Event;
        public event Constant.CallBack_Get_Recharge_Rank_Delegate CallBack_Get_Recharge_Rank_Event;
        public event Constant.CallBack_Get_Room_User_Delegate CallBack_Get_Room_User_Event;
        public event Constant.CallBack_Get_Trade_Data_Delegate CallBack_Get_Trade_Data_Event;
        public event Constant.CallBack_Give_Driver_Delegate CallBack_Give_Driver_Event;
        public event Constant.CallBack_Give_Driver_Friend_List_Delegate CallBack_Give_Driver_Friend_List_Event;
        /// <summary>
        /// Gets the 3008 and 7002 purchase replies. No cid of its own routes here.
        /// </summary>
        public event Constant.CallBack_Gold_Change_Delegate CallBack_Gold_Change_Event;
        public event Constant.CallBack_Invite_Bind_Delegate CallBack_Invite_Bind_Event;
        public event Constant.CallBack_Invite_Bind_Info_Delegate CallBack_Invite_Bind_Info_Event;
        public event Constant.CallBack_Invite_Info_Delegate CallBack_Invite_Info_Event;
        public event Constant.CallBack_Invite_Reward_Delegate CallBack_Invite_Reward_Event;
        public event Constant.CallBack_Invite_User_List_Delegate CallBack_Invite_User_List_Event;
        public event Constant.CallBack_Join_Family_Delegate CallBack_Join_Family_Event;
        public event Constant.CallBack_level_up_Delegate CallBack_level_up_Event;
        public event Constant.CallBack_Login_Delegate CallBack_Login_Event;
        public event Constant.CallBack_Login_Prize_Delegate CallBack_Login_Prize_Event;
        public event Constant.CallBack_Message_Report_Delegate CallBack_Message_Report_Event;
        public event Constant.CallBack_My_Driver_Acution_Delegate CallBack_My_Driver_Acution_Event;
        public event Constant.CallBack_PlaysituationList_Delegate CallBack_PlaysituationList_Event;
        public event Constant.CallBack_Purchase_Gold_Delegate CallBack_Purchase_Gold_Event;
        public event Constant.CallBack_Purchase_Props_Delegate CallBack_Purchase_Props_Event;
        public event Constant.CallBack_Push_Data_Delegate CallBack_Push_Data_Event;
        public event Constant.CallBack_Push_Listener_Delegate CallBack_Push_Listener_Event;
        public event Constant.CallBack_recharge_success_Delegate CallBack_recharge_success_Event;
        public event Constant.CallBack_reconnect_Delegate CallBack_reconnect_Event;
        public event Constant.CallBack_request_recharge_Delegate CallBack_request_recharge_Event;
        public event Constant.CallBack_Search_Family_Delegate CallBack_Search_Family_Event;
        public event Constant.CallBack_Sell_Gift_Delegate CallBack_Sell_Gift_Event;
        public event Constant.CallBack_Send_Broadcast_Delegate CallBack_Send_Broadcast_Event;
        /// <summary>
        /// Typed with the rank-list delegate, so send-gift handlers use that delegate's signature.
        /// </summary>
        public event Constant.CallBack_Get_Rank_List_Delegate CallBack_Send_Gift_Event;
        public event Constant.CallBack_Sign_In_Delegate CallBack_Sign_In_Event;
        public event Constant.CallBack_Start_Points_Lottery_Delegate CallBack_Start_Points_Lottery_Event;
        public event Constant.CallBack_StoreGolds_Delegate CallBack_StoreGolds_Event;
        public event Constant.CallBack_Submit_Feedback_Delegate CallBack_Submit_Feedback_Event;
        public event Constant.CallBack_SubmitEvaluate_Delegate CallBack_SubmitEvaluate_Event;
        public event Constant.CallBack_Task_Prize_Delegate CallBack_Task_Prize_Event;
        public event Constant.CallBack_Ticket_Delegate CallBack_Ticket_Event;
        public event Constant.CallBack_ticket_win_Delegate CallBack_ticket_win_Event;
        public event Constant.CallBack_TicketRecords_Delegate CallBack_TicketRecords_Event;
        public event Constant.CallBack_Tips_Delegate CallBack_Tips_Event;
        public event Constant.CallBack_Use_Props_Delegate CallBack_Use_Props_Event;
        public event Constant.CallBack_User_And_Gift_Info_Delegate CallBack_User_And_Gift_Info_Event;
        public event Constant.CallBack_win_lottery_Delegate CallBack_win_lottery_Event;

        /// <summary>
        /// Family events. Most family replies go to CallBack_Search_Family_Event instead; see
        /// raise().
        /// </summary>
        public event Constant.CallBack_Bid_For_Family_Delegate CallBack_Bid_For_Family_Event;
        public event Constant.CallBack_Create_Family_Delegate CallBack_Create_Family_Event;
        public event Constant.CallBack_Dissolution_Delegate CallBack_Dissolution_Event;
        public event Constant.CallBack_Exchange_Medal_Delegate CallBack_Exchange_Medal_Event;
        public event Constant.CallBack_Family_Recruit_Rank_Delegate CallBack_Family_Recruit_Rank_Event;
        public event Constant.CallBack_Gift_Exchange_Delegate CallBack_Gift_Exchange_Event;
        public event Constant.CallBack_No_Evaluate_Delegate CallBack_No_Evaluate_Event;
        public event Constant.CallBack_Quit_Family_Delegate CallBack_Quit_Family_Event;
        public event Constant.CallBack_Treasure_Rank_Delegate CallBack_Treasure_Rank_Event;

        /// <summary>Raises the message on the events its cid belongs to.</summary>
        private void raise(Message msg)
        {
            // Each cid reaches only the events named in its case. A cid with no case falls to
            // default and is dropped without a log. Literal and constant labels share this switch,
            // so two labels with the same value fail to compile, which keeps one cid from being
            // routed twice.
            switch (msg.cid)
            {
                // login reply (PushListener fills UserInfo from it)
                case 11000:
                // modify user info (ModifyUserInfo 3001; ModifyUserInfoWidget 3101 info, 3102 name)
                case 3001:
                case 3101:
                case 3102:
                    // Login and profile edits share one event, so its handlers must tell them
                    // apart by cid.
                    fire(msg, CallBack_Login_Event);
                    break;

                // server pushes handled by PushListener: 100 mails and user info, 102 task done,
                // 107 chat message, 109 friend apply, 111 family broadcast, 112 family chat, 113 family apply
                case 100:
                case 102:
                case 107:
                case 109:
                case 111:
                case 112:
                case 113:
                    // All these pushes go to one event. A new push cid needs a case here as well
                    // as handling in PushListener.
                    fire(msg, CallBack_Push_Data_Event);
                    break;

                // PushListener's own requests: 1100 start push, 5201 sign-in (login prize) info
                case 1100:
                case 5201:
                    fire(msg, CallBack_Push_Listener_Event);
                    break;

                // game room (GameScript); 10000 join room is also the reply JoinGame / joinGameScript wait for
                case 10000:
                    // The message is handed to two events, so both enter-room waiters and
                    // GameScript see the join-room reply.
                    fire(msg, CallBack_Exchange_Enter_Room_Event, CallBack_game_Event);
                    break;
                case (int)Constant.GameCid.exit_game_10001: // exit game
                case (int)Constant.GameCid.ready_game_10002: // ready
                case (int)Constant.GameCid.look_cards_10003: // look cards
                case (int)Constant.GameCid.compare_card_user_10004: // compare cards
                case (int)Constant.GameCid.give_up_10005: // give up
                case 10007: // message
                case 10008: // win
                case (int)Constant.GameCid.bets_game_10010: // bet
                case (int)Constant.GameCid.betsAll_10011: // bet all
                case (int)Constant.GameCid.get_game_info_10012: // game info
                case 10013: // start play
                case (int)Constant.GameCid.change_room_10014: // change room
                case 10015: // force quit
                case 10018: // match win
                case (int)Constant.GameCid.online_reward_10019: // online reward
                case 10020: // play state sync
                    // All of these reach GameScript through one event. 10006 is routed separately
                    // below.
                    fire(msg, CallBack_game_Event);
                    break;
                case 104: // level up
                    fire(msg, CallBack_level_up_Event);
                    break;
                case 119: // tips push
                    fire(msg, CallBack_Tips_Event);
                    break;
                // Not sent on the game event, so only use-props listeners see it.
                case (int)MAJIANG_CMD.SC_GAME_USE_PROP: // 10006 use props in game (GameDataReciver)
                    fire(msg, CallBack_Use_Props_Event);
                    break;
                case 999: // reconnect (GameDataReciver)
                    fire(msg, CallBack_reconnect_Event);
                    break;
                case 3015: // open lottery box in game (lotteryScript sends it through GameDataReciver)
                    fire(msg, CallBack_win_lottery_Event);
                    break;
                case 10017: // crystal game state
                    fire(msg, CallBack_Get_Crystal_Game_State_Event);
                    break;
                case 10030: // play situation list
                    fire(msg, CallBack_PlaysituationList_Event);
                    break;
                case 10031: // ticket records
                    fire(msg, CallBack_TicketRecords_Event);
                    break;

                // ticket: 103 ticket data, 5005 bet, 5006 bind
                case 103:
                // These REQ_COMMANDS values are the 5005 and 5006 named above, and they share the
                // event with push 103.
                case (int)REQ_COMMANDS.SC_TICKET:
                case (int)REQ_COMMANDS.SC_REG_TICKET_SCREEN:
                    fire(msg, CallBack_Ticket_Event);
                    break;
                case 106: // ticket win
                    fire(msg, CallBack_ticket_win_Event);
                    break;

                // shop: 3007 buy gold
                case (int)REQ_COMMANDS.SC_BUY_GOLD:
                    fire(msg, CallBack_Purchase_Gold_Event);
                    break;
                // 3008 buy props; PushListener marks the backpack from it
                case (int)REQ_COMMANDS.SC_BUY_PROPS:
                    // One reply goes to two events, so the purchase handler and gold-change
                    // listeners both receive it.
                    fire(msg, CallBack_Purchase_Props_Event, CallBack_Gold_Change_Event);
                    break;
                // 7002 buy driver; PushListener marks the backpack from it
                case 7002:
                    // Same pairing for buying a driver. The 7001 list goes to the shop event
                    // alone.
                    fire(msg, CallBack_Driver_Shop_Event, CallBack_Gold_Change_Event);
                    break;
                case 7001: // driver shop list
                    fire(msg, CallBack_Driver_Shop_Event);
                    break;

                // assets and gifts
                case (int)REQ_COMMANDS.SC_BAG: // 3004 props / assets list; also MessageID.kGiftList (GiftWidget), CmdID.kGiftInfo (FamilyHomeWidget through FamilyMineWidget)
                    // Cid 3004 is shared by the assets list and the gift lists, so the
                    // search-family event also receives it and its handlers must tell the uses
                    // apart.
                    fire(msg, CallBack_Assets_Event, CallBack_Search_Family_Event);
                    break;
                case 3005: // sell gift
                    fire(msg, CallBack_Sell_Gift_Event);
                    break;
                case 3013: // send gift
                    fire(msg, CallBack_Send_Gift_Event);
                    break;
                case 3014: // user info and gifts (PlayerInfoWidget, GameDataReciver; UserInfoWidget on the game event)
                    // Also on the game event, for user info inside a room.
                    fire(msg, CallBack_User_And_Gift_Info_Event, CallBack_game_Event);
                    break;
                case 3003: // store / take gold in the wallet
                    fire(msg, CallBack_StoreGolds_Event);
                    break;
                case 3009: // exchange points
                    fire(msg, CallBack_Exchange_Points_Event);
                    break;
                case (int)SYNEVAN.TCPGameServerProtocol.AS_HAPPY_LAND_EXCHANGE: // 3010 exchange goods with medals (MedalShopWidget)
                    fire(msg, CallBack_Exchange_Medal_Event);
                    break;

                // drivers: 3011 driver list, 3012 set current driver
                case 3011:
                case 3012:
                    fire(msg, CallBack_Get_Driver_Data_Event);
                    break;
                case 7007: // delete driver
                    fire(msg, CallBack_Delete_Driver_Event);
                    break;
                // driver auction: 7000 list, 7003 bid (PushListener marks a won driver), 7005 put my driver up
                case 7000:
                case 7003:
                case 7005:
                    fire(msg, CallBack_Driver_Auction_Event);
                    break;
                // Has its own event, separate from the auction event that 7005 uses.
                case 7004: // my drivers that may be auctioned
                    fire(msg, CallBack_My_Driver_Acution_Event);
                    break;
                case 7006: // give driver
                    fire(msg, CallBack_Give_Driver_Event);
                    break;
                case 7008: // friends to give a driver to
                    fire(msg, CallBack_Give_Driver_Friend_List_Event);
                    break;

                // friends: 2001 friend list (FriendList), 2002 add friend, 2003 delete friend, 2004 send a chat line
                // (MyChatDetailScript), 2010 join a friend's / enemy's game (MessageID.kJoinFriendGame)
                case (int)MessageID.kGetFriendList:
                case 2002:
                case 2003:
                case 2004:
                case (int)MessageID.kJoinFriendGame:
                    fire(msg, CallBack_Friend_Event);
                    break;
                // enemies: 2101 enemy list, 2102 delete enemy
                case 2101:
                case 2102:
                    fire(msg, CallBack_Enemy_Event);
                    break;
                // friend applies (ACMD.ACMD2012 apply list, ACMD.ACMD2009 accept / refuse)
                case 2009:
                case 2012:
                    fire(msg, CallBack_Friend_Apply_Event);
                    break;
                case 2015: // submit evaluate
                    fire(msg, CallBack_SubmitEvaluate_Event);
                    break;
                case (int)MessageID.kNoEvaluate: // 2016 may the customer service be evaluated (FriendList)
                    fire(msg, CallBack_No_Evaluate_Event);
                    break;

                // messages
                case 2013: // report messages read
                    fire(msg, CallBack_Message_Report_Event);
                    break;
                case (int)SYNEVAN.HandleID.RECEIVE_MESSAGE_GIFT: // 2014 get message gift (TCPGameServerProtocol.AS_RECEIVE_MESSAGE_GIFT)
                    fire(msg, CallBack_Get_Message_Gift_Event);
                    break;
                case 1002: // send broadcast
                    fire(msg, CallBack_Send_Broadcast_Event);
                    break;
                case 1004: // submit feedback (ACMD.ACMD1004)
                    fire(msg, CallBack_Submit_Feedback_Event);
                    break;

                // gold trade: 2005 market, 2006 sell, 2007 purchase, 2008 pull off
                case 2005:
                case 2006:
                case 2007:
                case 2008:
                    fire(msg, CallBack_Get_Trade_Data_Event);
                    break;

                // recharge: 105 recharge success, 108 gold mine bought
                case 105:
                case 108:
                    fire(msg, CallBack_recharge_success_Event);
                    break;
                case 1003: // request recharge order
                    fire(msg, CallBack_request_recharge_Event);
                    break;

                // prizes: 5000 login prize list, 5001 get login prize, 5203 vip reward
                case 5000:
                case 5001:
                case 5203:
                    fire(msg, CallBack_Login_Prize_Event);
                    break;
                // task prizes: 5002 task list, 5003 get task prize
                case 5002:
                case 5003:
                    fire(msg, CallBack_Task_Prize_Event);
                    break;
                case 5202: // sign in
                    fire(msg, CallBack_Sign_In_Event);
                    break;
                case (int)MessageID.kGiftExchange: // 5017 exchange a gift code (GiftExchangeScript)
                    fire(msg, CallBack_Gift_Exchange_Event);
                    break;

                // ranks
                case 5004: // rank lists
                    fire(msg, CallBack_Get_Rank_List_Event);
                    break;
                case 5009: // recharge rank
                    fire(msg, CallBack_Get_Recharge_Rank_Event);
                    break;
                case (int)SYNEVAN.CMDSOCIAL.GET_TREASURE_RANK: // 5008 my treasure / win rank (UserCenterWidget)
                    fire(msg, CallBack_Treasure_Rank_Event);
                    break;

                // invites
                case 5010: // invited users
                    fire(msg, CallBack_Invite_User_List_Event);
                    break;
                case 5011: // reward by invited number
                case 5012: // rebate reward
                case 5013: // rebates reward
                    fire(msg, CallBack_Invite_Reward_Event);
                    break;
                case 5014: // invite info
                    fire(msg, CallBack_Invite_Info_Event);
                    break;
                case 5015: // bind an invite code
                    fire(msg, CallBack_Invite_Bind_Event);
                    break;
                case 5016: // invite bind info
                    fire(msg, CallBack_Invite_Bind_Info_Event);
                    break;

                // points lottery: 5020 draw, 5030 list, 110 lottery result
                case 5020:
                    fire(msg, CallBack_Start_Points_Lottery_Event);
                    break;
                // The 110 result push is grouped with the list, not with the 5020 draw.
                case 5030:
                case 110:
                    fire(msg, CallBack_Get_Points_Lottery_List_Event);
                    break;

                // hall
                case 5100: // gold mine
                    fire(msg, CallBack_Get_Goldmine_Event);
                    break;
                case 5101: // room online users
                    fire(msg, CallBack_Get_Room_User_Event);
                    break;

                // family
                case 8001: // join family
                    fire(msg, CallBack_Join_Family_Event);
                    break;
                // sent through FamilyArenaWidget / FamilyMineWidget (which dispatch by cid): 8008 family info (YZConstant.FAMILY_INFO_GET,
                // NewCmd.GET_FAMILY_INFO_CID), 8004 members, 8005 name, 8006 donate, 8007 upgrade, 8009 handle apply, 8010 prefix,
                // 8011 manifesto, 8012 appoint, 8013 removal, 8014 kick out, 8015 transfer, 8017 prestige, 8018 chat, 8021 notice, 8022 red packet
                case 8004:
                // Every family command in this group goes to one event, and the widgets tell them
                // apart by cid. A new family command needs a case here before any widget can see
                // its reply.
                case (int)SYNEVAN.CmdID.kFamilyModifyName:
                case (int)SYNEVAN.CmdID.kFamilyDonate:
                case (int)SYNEVAN.CmdID.kFamilyUpgrade:
                case (int)SYNEVAN.CmdID.kFamilyInfo:
                case 8009:
                case (int)SYNEVAN.CmdID.kFamilyModifyPrefix:
                case (int)SYNEVAN.CmdID.kFamilyModifyManifesto:
                case 8012:
                case 8013:
                case (int)NewCmd.KICK_OUT_MEMBER_CID:
                case 8015:
                case 8017:
                case (int)NewCmd.FAMILY_CHAT_SEND_CID:
                case 8021:
                case 8022:
                    fire(msg, CallBack_Search_Family_Event);
                    break;
                // family recruit (FamilyRecruitWidget; FamilyBidWidget for the recruit rank)
                case SYNEVAN.YZConstant.CREATE_FAMILY: // 8002
                    fire(msg, CallBack_Create_Family_Event);
                    break;
                case SYNEVAN.YZConstant.QUIT_FAMILY: // 8003, also CmdID.kFamilyQuit (FamilyHomeWidget through FamilyMineWidget)
                    // Quitting notifies both the recruit side and the family home.
                    fire(msg, CallBack_Quit_Family_Event, CallBack_Search_Family_Event);
                    break;
                case SYNEVAN.YZConstant.DISSOLUTION_FAMILY: // 8016, also FamilyMemberManagerWidget through FamilyMineWidget
                    fire(msg, CallBack_Dissolution_Event, CallBack_Search_Family_Event);
                    break;
                // NewCmd.GET_FAMILY_RECRUIT_RANK is also 8019, so it cannot be another label in
                // this switch. This reply never reaches the search-family event.
                case SYNEVAN.YZConstant.FAMILY_RECRUIT_RANK: // 8019, also NewCmd.GET_FAMILY_RECRUIT_RANK
                    fire(msg, CallBack_Family_Recruit_Rank_Event);
                    break;
                case SYNEVAN.YZConstant.BID_FOR_FAMILY: // 8020
                    fire(msg, CallBack_Bid_For_Family_Event);
                    break;
                case 8102: // family rank
                    fire(msg, CallBack_Family_Rank_Event);
                    break;

                // Unrouted cids end here silently. Add a case to deliver a new command.
                default:
                    break;
            }
        }
    }
}
