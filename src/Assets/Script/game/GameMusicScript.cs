using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 牌局的背景音乐与音效: 记下该放的背景音乐和每个音效(男声/女声)
/// </summary>
public class GameMusicScript : MonoBehaviour
{
    public string background = string.Empty;                //当前背景音乐
    public List<string> effects = new List<string>();       //放过的音效, 最近的在最后

    private const int MAX_EFFECTS = 50;

    private void play(string strEffect)
    {
        effects.Add(strEffect);
        if (effects.Count > MAX_EFFECTS)
        {
            effects.RemoveAt(0);
        }
    }

    private void voice(bool boy, string strName)
    {
        play((boy ? "man_" : "woman_") + strName);
    }

    /// <summary>
    /// 背景音乐: 普通 / 全押后的紧张音乐
    /// </summary>
    public void playBattle(bool normal)
    {
        background = normal ? "battle" : "battle_betsall";
    }

    public void poker() { play("poker"); }
    public void sendcard(bool boy) { voice(boy, "ready"); }
    public void lookup(bool boy) { voice(boy, "lookup"); }
    public void compare(bool boy) { voice(boy, "compare"); }
    public void giveup(bool boy) { voice(boy, "giveup"); }
    public void addPay(bool boy) { voice(boy, "addpay"); }
    public void followPay(bool boy) { voice(boy, "followpay"); }
    public void betsAll(bool boy) { voice(boy, "betsall"); }
    public void useProps(int propid, bool boy) { voice(boy, "props" + propid); }
    public void round(int mode) { play("round" + mode); }
    public void win() { play("win"); }
    public void lose() { play("lose"); }
}
