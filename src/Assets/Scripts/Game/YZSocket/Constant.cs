/*
 * Holds static network settings and the connect and disconnect callback slots, which SocketClient
 * calls from its main-thread notice queue. Assigning a delegate to a slot replaces any earlier
 * one. The server address is read from the GAME_SERVER environment variable on every access, with
 * a local default, and the resource URL is built from it.
 */
using System;
using UnityEngine;

namespace YZSocket
{
    /// <summary>
    /// 网络常量与回调
    /// </summary>
    public partial class Constant
    {
        public delegate void CallBack_Connect_Delegate(bool success, Erro_Socket error, string exception);

        public delegate void CallBack_Disconnect_Delegate(bool success, Erro_Socket error, string exception);

        public static CallBack_Connect_Delegate callBack_Connect;

        public static CallBack_Disconnect_Delegate callBack_Disconnect;

        /// <summary>
        /// 游戏服务器地址 host:port,由设置 GAME_SERVER 给出
        /// </summary>
        public static string SERVER
        {
            get
            {
                // The value is expected as host:port; SocketClient splits it on ':' and parses the
                // second part as the port.
                string server = Environment.GetEnvironmentVariable("GAME_SERVER");
                return string.IsNullOrEmpty(server) ? "127.0.0.1:9000" : server;
            }
        }

        /// <summary>
        /// 资源版本列表地址
        /// </summary>
        public static string REMOTE_RESOURCE_URL
        {
            get { return "http://" + SERVER + "/version?game=1"; }
        }

        /// <summary>
        /// 用户头像缓存目录
        /// </summary>
        public static string getFaceDir()
        {
            string dir = Application.persistentDataPath + "/face/";
            // CreateDirectory does nothing if the folder exists, so callers always get a usable
            // path that ends in a slash.
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// 牌局命令号
        /// </summary>
        public enum GameCid
        {
            exit_game_10001 = 10001,
            ready_game_10002 = 10002,
            look_cards_10003 = 10003,
            compare_card_user_10004 = 10004,
            give_up_10005 = 10005,
            bets_game_10010 = 10010,
            betsAll_10011 = 10011,
            get_game_info_10012 = 10012,
            change_room_10014 = 10014,
            online_reward_10019 = 10019,
            Purchase_Gold_3007 = 3007,
        }
    }
}
