/*
 * Every method body is empty, so the game's calls for music and effects return at once and their
 * arguments are ignored.
 */
using UnityEngine;

/// <summary>
/// 牌局的背景音乐与音效: 这里没有声音, 牌局照常调用
/// </summary>
public class GameMusicScript : MonoBehaviour
{
    public void playBattle(bool normal) { }
    public void poker() { }
    public void sendcard(bool boy) { }
    public void lookup(bool boy) { }
    public void compare(bool boy) { }
    public void giveup(bool boy) { }
    public void addPay(bool boy) { }
    public void followPay(bool boy) { }
    public void betsAll(bool boy) { }
    public void useProps(int propid, bool boy) { }
    public void round(int mode) { }
    public void win() { }
    public void lose() { }
}
