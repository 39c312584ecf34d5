/*
 * Cycles the sprite between two frames named from namePrefix at framesPerSecond; a rate of zero or
 * less pauses it.
 */
using UnityEngine;

/// <summary>
/// 帧动画: 按帧率轮换精灵 namePrefix1, namePrefix2 ...
/// </summary>
public class YZSpriteAnimation : MonoBehaviour
{
    public string namePrefix = string.Empty;
    public int framesPerSecond = 30;

    private const int FRAMES = 2;       //表情的帧数
    private UISprite m_sprite;
    private float m_fDelta;
    private int m_nIndex;

    void Start()
    {
        m_sprite = GetComponent<UISprite>();
    }

    void Update()
    {
        if (m_sprite == null || framesPerSecond <= 0)
        {
            return;
        }
        m_fDelta += Time.deltaTime;
        float rate = 1f / framesPerSecond;
        // The loop catches up after long frames: at 30 fps, a 0.1 s frame advances three steps,
        // and the index wraps between prefix1 and prefix2.
        while (m_fDelta >= rate)
        {
            m_fDelta -= rate;
            m_nIndex = (m_nIndex + 1) % FRAMES;
            m_sprite.spriteName = namePrefix + (m_nIndex + 1);
        }
    }
}
