// Plain stand-in for the phone's platform plugin (Java class co.welrivex.game.unity.plugin.CallbackCenter) that the
// game reaches through AndroidJavaClass: sign-in answers with the account its setting (SDK_ACCOUNT) names; payment
// always answers unpaid, unless a test's own call sets AnswerPaid; finishing the activity ends the program. Answers go back
// as Unity's UnitySendMessage does.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PayCallback
{
    public static class CallbackCenter
    {
        const string ClassName = "co.welrivex.game.unity.plugin.CallbackCenter";
        const string Plat = "1", Channel = "test";

        /// <summary>For tests only: the next payments answer paid.</summary>
        public static bool AnswerPaid;
        /// <summary>Every call the game made, as "method arg|arg".</summary>
        public static readonly List<string> Calls = new List<string>();

        [ModuleInitializer]
        internal static void Register() { AndroidJavaClass.Plugin = Call; }

        static void Answer(string objectName, string method, string param)
        {
            GameObject go = GameObject.Find(objectName);
            if (go != null) go.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }

        static object Call(string className, string method, object[] args)
        {
            if (className != ClassName) throw new InvalidOperationException("no Java class " + className);
            Calls.Add(method + " " + string.Join("|", args));
            switch (method)
            {
                case "getChannelId":
                    return Channel;
                case "startLogin":
                    string account = Environment.GetEnvironmentVariable("SDK_ACCOUNT");
                    if (string.IsNullOrEmpty(account)) return null;
                    Answer((string)args[0], "setClientParams", Plat + "|" + Channel);
                    Answer((string)args[0], "loginSuccess", Plat + "|" + Channel + "|" + account + "|0");
                    return null;
                case "startPay":
                    Answer((string)args[0], AnswerPaid ? "paySuccess" : "payFail", Plat + "|" + args[2]);
                    return null;
                case "onFinish": // the activity finishes: the game ends
                    Application.Quit();
                    return null;
                default:
                    return null;
            }
        }
    }
}
