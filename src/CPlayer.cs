/*
 * Holds one token's board index, jump flag, skip count and hearts, and places its sprite at the
 * scaled screen point for that index.
 */
using UnityEngine;

public class CPlayer {
    public OTSprite mSpr;
    public int mPos = 0;
    public bool mSpec = false;
    public int mSkip = 0;
    public int mHearts;

    public CPlayer(OTSprite sprite) {
        mSpr = sprite;
        // Init calls SetTo, which moves mSpr, so the sprite must be assigned before it.
        Init();
    }

    public void Init() {
        mPos = 0;
        mSpec = false;
        mSkip = 0;
        SetTo(mPos);
        mHearts = 2;
    }

    /// <summary>
    /// CUI.Init must run first, or the scale stays 1.
    /// </summary>
    internal void SetTo(int pos) {
        mPos = pos;
        mSpr.position = new Vector2((scrMAIN.points[pos, 0] + scrMAIN.POINTS_DX) * CUI.kx, (scrMAIN.points[pos, 1] + scrMAIN.POINTS_DY) * CUI.ky);
    }
}
