/*
 * Runs a four-token board race: the dice state machine, step-by-step token movement along the
 * points path, landing effects from CGame, and a cloud launch counter at startup. Update gates its
 * logic to one tick per GAME_TICK and dispatches on mStatus: a tap starts a roll, status 0 spins
 * the dice until StopDice turns the face into mLen steps, and status 1 walks the current token one
 * board index per arrival. When mLen reaches zero, the landing square may set a new mLen for a
 * jump or penalty; otherwise NextMove passes the turn. AIs roll automatically, while the human's
 * turn waits in status 2 for a tap.
 */
using System;
using System.Net;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

public class scrMAIN : MonoBehaviour {
    /// <summary>
    /// Game logic in Update runs at most once per 0.05 s, about 20 ticks a second whatever the
    /// frame rate.
    /// </summary>
    const float GAME_TICK = 0.05f;
    /// <summary>
    /// Seconds the dice spins before StopDice reads its frame.
    /// </summary>
    const float DICE_ROTATION = 5;
    const float MOVE_DURATION = 4;
    /// <summary>
    /// Per-tick step in layout pixels, scaled by kx/ky in PlayerMoved; at 20 ticks a second this is
    /// about 200 layout pixels a second per axis.
    /// </summary>
    const float SPEED = 10;
    const int MAX_PLAYERS = 4;
    /// <summary>
    /// The human plays token t4; the other players are AIs.
    /// </summary>
    const int HUMAN_NUM = 3;
    const int TRACE_LEN = 121;

    /// <summary>
    /// Offsets from a row of points to the screen, used by CPlayer.SetTo and PlayerMoved alike.
    /// </summary>
    public const int POINTS_DX = -480;
    public const int POINTS_DY = +800;

    /// <summary>
    /// Array index is turn order; slot HUMAN_NUM holds the human's token.
    /// </summary>
    private CPlayer[] mPlayers = new CPlayer[MAX_PLAYERS];

    private OTTextSprite txtRus;
    private OTSprite sprFon;
    private OTSprite sprDice;
    private OTSprite sprLose;
    private OTSprite sprWin;
    private OTSprite sprPlus;
    private OTSprite sprMinus;
    private OTSprite sprHeart1;
    private OTSprite sprHeart2;

    /// <summary>
    /// mStatus is -1 before the first roll, 0 while the dice spins, 1 while a token moves, 2 while
    /// waiting for the human's tap, and 3 after a finish until a tap restarts.
    /// </summary>
    private float mStartTime;
    private float mEndTime;
    private float mTimeTick;
    private int mTickCount;
    /// <summary>
    /// mN is the index of the player whose turn it is.
    /// </summary>
    private int mN;
    private int mStatus;
    /// <summary>
    /// mLen is the remaining steps; its sign gives the direction, positive forward and negative
    /// back.
    /// </summary>
    private int mLen;
    private bool mWin;

    /// <summary>
    /// Each row is an x,y pair in board units for one board index; index 120 is the finish tested
    /// in Update. Row 0, {890, -1515}, lands on screen at (410·kx, -715·ky) once POINTS_DX/DY are
    /// added.
    /// </summary>
    public static int[,] points = new int[,] {
		{890, -1515}, {750, -1540}, {690, -1540}, {640, -1540}, {590, -1540}, {540, -1540}, {485, -1540}, {460, -1490}, {465, -1430}, {410, -1405}, {355, -1410}, {345, -1575}, {345, -1555}, {300, -1550}, {240, -1555}, {190, -1555}, {140, -1555}, {80, -1555}, {30, -1535}, {30, -1470}, {35, -1410}, {75, -1370}, {125, -1370}, {170, -1370}, {230, -1365}, {230, -1300}, {270, -1250}, {325, -1250}, {380, -1250}, {435, -1250}, {490, -1250}, {545, -1250}, {610, -1250}, {640, -1295}, {680, -1335}, {725, -1355}, {780, -1355}, {830, -1345}, {875, -1310}, {900, -1250}, {910, -1195}, {920, -1130}, {880, -1090}, {835, -1065}, {780, -1070}, {720, -1050}, {670, -1045}, {620, -1040}, {565, -1040}, {510, -1040}, {455, -1040}, {410, -1040}, {340, -1040}, {290, -1050}, {230, -1050}, {170, -1050}, {125, -1050}, {70, -1050}, {40, -1000}, {45, -940}, {45, -885}, {100, -835}, {150, -820}, {195, -875}, {245, -750}, {295, -740}, {345, -730}, {400, -750}, {440, -775}, {475, -820}, {525, -835}, {590, -835}, {655, -835}, {705, -835}, {755, -835}, {810, -835}, {865, -835}, {890, -780}, {890, -710}, {890, -650}, {890, -590}, {890, -525}, {890, -460}, {890, -405}, {890, -340}, {890, -275}, {890, -220}, {840, -180}, {790, -165}, {730, -185}, {695, -250}, {690, -330}, {695, -390}, {700, -450}, {700, -520}, {685, -580}, {640, -610}, {590, -605}, {540, -590}, {495, -555}, {440, -530}, {385, -520}, {330, -520}, {280, -510}, {230, -515}, {175, -520}, {115, -520}, {70, -490}, {60, -430}, {50, -375}, {70, -315}, {120, -290}, {170, -280}, {200, -240}, {250, -215}, {300, -200}, {355, -200}, {405, -200}, {460, -190}, {500, -150}, {450, -100}};

    /// <summary>
    /// Anchors hearts and rank text to the camera position, so they appear wherever the view has
    /// scrolled.
    /// </summary>
    void ShowInfo(bool show) {
        sprHeart1.position = new Vector2(OT.view.position.x - (140 * CUI.kx), OT.view.position.y + 300 * CUI.ky);
        sprHeart2.position = new Vector2(OT.view.position.x + (140 * CUI.kx), OT.view.position.y + 300 * CUI.ky);

        txtRus.position = new Vector2(OT.view.position.x, OT.view.position.y - (200 * CUI.ky));

        txtRus.visible = show;
        if (show) {
            // Shows both hearts at 2, only the left one at 1, and none at 0.
            if (mPlayers[HUMAN_NUM].mHearts == 2) {
                sprHeart1.visible = sprHeart2.visible = true;
            }
            else if (mPlayers[HUMAN_NUM].mHearts == 1) {
                sprHeart1.visible = true;
                sprHeart2.visible = false;
            }
            else {
                sprHeart1.visible = sprHeart2.visible = false;
            }
        }
        else {
            sprHeart1.visible = sprHeart2.visible = false;
        }
    }

    /// <summary>
    /// Accepts a server certificate only when the SSL policy reports no errors.
    /// </summary>
    public static bool Validator(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; }

    void Start() {
        // Installed before InitCloud, so the cloud requests made just below already use this
        // check.
        ServicePointManager.ServerCertificateValidationCallback = Validator;


        try {
            GXGame.InitCloud();
            // The stored count, "41" say, is parsed and written back as 42. NIL skips the update; any
            // other failure is logged and startup continues.
            string stat = GXGame.loadField("game_stat", "game_id", "id_gvars", "stat");
            if (stat != GXGame.NIL) {
                // The stored value may arrive quoted, so surrounding double quotes are trimmed
                // first; a non-number makes int.Parse throw into the catch below.
                int count = int.Parse(stat.Trim(new char[] { '"' }));
                count++;
                GXGame.updateStats("id_gvars", count.ToString());
            }
        }
        catch (Exception ex) {
            Debug.Log(ex.ToString());
        }

        // The cast keeps only part of the 64-bit tick count, enough to vary the dice sequence
        // between launches.
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
        // Must run before any size scaling below and before CPlayer's constructor, which positions
        // tokens with kx/ky.
        CUI.Init(Screen.width, Screen.height);

        sprFon = OT.ObjectByName("sprFon") as OTSprite;
        sprFon.size = new Vector2(sprFon.size.x * CUI.kx, sprFon.size.y * CUI.ky);
        sprHeart1 = OT.ObjectByName("ser1") as OTSprite;
        sprHeart1.size = new Vector2(sprHeart1.size.x * CUI.kx, sprHeart1.size.y * CUI.ky);
        sprHeart2 = OT.ObjectByName("ser2") as OTSprite;
        sprHeart2.size = new Vector2(sprHeart2.size.x * CUI.kx, sprHeart2.size.y * CUI.ky);
        // Dice, win/lose overlays, zoom buttons and tokens get this extra factor of 2 on top of
        // the screen factor; background, hearts and text get only the screen factor.
        float scale = 2.0f;

        txtRus = OT.ObjectByName("txtRUS") as OTTextSprite;
        txtRus.size = new Vector2(txtRus.size.x * CUI.kx, txtRus.size.y * CUI.ky);
        txtRus.visible = false;

        sprDice = OT.ObjectByName("sprDice") as OTSprite;
        sprDice.size = new Vector2(sprDice.size.x * scale * CUI.kx, sprDice.size.y * scale * CUI.ky);
        sprDice.visible = false;

        sprLose = OT.ObjectByName("sprLose") as OTSprite;
        sprLose.size = new Vector2(sprLose.size.x * scale * CUI.kx, sprLose.size.y * scale * CUI.ky);
        sprLose.position = new Vector2(0, 0);
        sprLose.visible = false;

        sprWin = OT.ObjectByName("sprWin") as OTSprite;
        sprWin.size = new Vector2(sprWin.size.x * scale * CUI.kx, sprWin.size.y * scale * CUI.ky);
        sprWin.position = new Vector2(0, 0);
        sprWin.visible = false;

        sprPlus = OT.ObjectByName("sprPlus") as OTSprite;
        sprPlus.size = new Vector2(sprPlus.size.x * scale * CUI.kx, sprPlus.size.y * scale * CUI.ky);
        sprPlus.onInput = OnInputPlus;

        sprMinus = OT.ObjectByName("sprMinus") as OTSprite;
        sprMinus.size = new Vector2(sprMinus.size.x * scale * CUI.kx, sprMinus.size.y * scale * CUI.ky);
        sprMinus.onInput = OnInputMinus;
        for (int i = 1; i <= MAX_PLAYERS; i++) {
            // Tokens are found by the names t1 to t4; name ti goes to slot i-1, so t4 is slot 3,
            // the human.
            OTSprite p = OT.ObjectByName("t" + i.ToString()) as OTSprite;
            p.size = new Vector2(p.size.x * scale * CUI.kx, p.size.y * scale * CUI.ky);
            mPlayers[i - 1] = new CPlayer(p);
            if (i - 1 == HUMAN_NUM) {
                // The human's token pulses for 3 s each way toward a random tint with full red and
                // 1.3× size, looping forever so it stands out.
                new OTTween(p, 3.00f, OTEasing.Linear)
                    .Tween("tintColor", new Color(1.0f, UnityEngine.Random.value, UnityEngine.Random.value))
                    .Tween("size", new Vector2(p.size.x * 1.3f, p.size.y * 1.3f))
                    .PingPong()
                    .Loop();
            }
        }
        // Resets every player and leaves mStatus at -1, so the first tap starts player 0's roll.
        NewGame();

        // The camera follows the human's token, and StartDice and ShowInfo place overlays relative
        // to it.
        OT.view.movementTarget = mPlayers[HUMAN_NUM].mSpr.gameObject;
        OT.view.zoom = -0.2f;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void OnInputMinus(OTObject owner) {
        // Each call changes zoom by 0.01, keeping it near the -1 to 1 range; from the starting
        // -0.2, about 80 calls reach -1.
        if (OT.view.zoom > -1.0f) {
            OT.view.zoom -= 0.01f;
        }
    }

    public void OnInputPlus(OTObject owner) {
        if (OT.view.zoom < 1.0f) {
            OT.view.zoom += 0.01f;
        }
    }

    void NewGame() {
        int i;
        sprLose.visible = sprWin.visible = false;

        for (i = 0; i < MAX_PLAYERS; i++) {
            mPlayers[i].Init();
        }

        sprHeart1.visible = sprHeart2.visible = true;
        // Player 0 is an AI, so the first tap rolls for it, and the AIs then chain their turns
        // until the human's.
        mN = 0;
        mWin = false;
        mStatus = -1;
    }

    /// <summary>
    /// Places the dice and zoom buttons around the camera, refreshes the rank, then enters status 0
    /// for DICE_ROTATION seconds.
    /// </summary>
    void StartDice() {
        sprDice.position = new Vector2(OT.view.position.x, OT.view.position.y + 200 * CUI.ky);
        sprPlus.position = new Vector2(OT.view.position.x + 200 * CUI.kx, OT.view.position.y + 350 * CUI.ky);
        sprMinus.position = new Vector2(OT.view.position.x - 200 * CUI.kx, OT.view.position.y + 350 * CUI.ky);

        SetRank();
        mStatus = 0;
        mStartTime = Time.time;
        mEndTime = mStartTime + DICE_ROTATION;
        sprDice.visible = true;
    }

    void SetRank() {
        int r = MAX_PLAYERS;
        for (int i = 0; i < MAX_PLAYERS; i++) {
            // Rank starts at 4 and drops by one for each AI strictly behind the human, so with two
            // AIs behind the text shows 2; a tie counts as ahead.
            if (i != HUMAN_NUM && mPlayers[i].mPos < mPlayers[HUMAN_NUM].mPos) --r;
        }
        txtRus.text = "ВЫ " + r + "Й";
    }

    void MovePlayer() {
        mStartTime = Time.time;
        // Only stamps times; the actual stepping is driven by status 1 ticks in Update.
        mEndTime = mStartTime + MOVE_DURATION;
    }

    bool CurrentPlayerIsAI() {
        return mN != HUMAN_NUM;
    }

    void Update() {

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }

        if (Input.GetMouseButtonDown(0)) {
            // Taps roll only at status -1 or 2 and restart only at 3; taps while the dice spins or
            // a token moves are ignored.
            if (mStatus == 2 || mStatus == -1) {
                StartDice();
            }
            else if (mStatus == 3) {
                NewGame();
            }
        }

        // Ticks are throttled, so movement speed is per tick rather than per frame.
        if (Time.time < mTimeTick) {
            return;
        }
        mTimeTick = Time.time + GAME_TICK;
        mTickCount++;

        switch (mStatus) {
            case 0: {
                    float delta = Time.time - mEndTime;
                    if (delta > 0) {
                        StopDice();
                    }
                    else if ((-delta > 2.5f) && mTickCount % 2 == 0) {
                        sprDice.frameIndex = UnityEngine.Random.Range(0, 6);
                    }

                    break;
                }
            case 1: {
                    // Returns until the sprite is within 15 scaled pixels of the next point on
                    // both axes.
                    if (!PlayerMoved()) return;

                    int nextPos = getNextPos(mPlayers[mN]);

                    // Snaps the token exactly onto the next index, removing any leftover offset
                    // from the coarse steps.
                    mPlayers[mN].SetTo(nextPos);

                    if (mPlayers[mN].mPos == 120) {
                        // Whoever reaches 120 first ends the game: win if it is the human, lose
                        // otherwise.
                        mWin = (mN == HUMAN_NUM);
                        if (mWin) {
                            sprWin.position = new Vector2(OT.view.position.x, OT.view.position.y);
                            sprWin.visible = true;
                        }
                        else {
                            sprLose.position = new Vector2(OT.view.position.x, OT.view.position.y);
                            sprLose.visible = true;
                        }
                        mStatus = 3;
                        return;
                    }

                    // Moves mLen one step toward zero, matching the direction getNextPos chose.
                    if (mLen > 0) mLen--;
                    if (mLen < 0) mLen++;

                    if (mLen != 0) {
                        MovePlayer();
                    }
                    else {
                        // Landing effects apply only when the move just made was not itself a jump
                        // or penalty, so a jump's target never triggers another.
                        if (!mPlayers[mN].mSpec) {
                            int pos = CGame.IsGo(mPlayers[mN].mPos);
                            if (pos > -1) {
                                mPlayers[mN].mSpec = true;
                                // Example: at 21 the target 25 gives mLen 4 forward; at 24 the
                                // target 10 gives -14 back. Breaking keeps status 1, so walking
                                // resumes next tick.
                                mLen = pos - mPlayers[mN].mPos;
                                break;
                            }
                            if (CGame.IsSkip1(mPlayers[mN].mPos)) {
                                mPlayers[mN].mHearts--;
                                if (mPlayers[mN].mHearts < 0) mPlayers[mN].mHearts = 0;
                                if (mPlayers[mN].mHearts == 0) {
                                    // With no hearts left, mLen = 1 - pos walks the token back to
                                    // index 1, e.g. -50 from 51. Hearts stay at 0, so each later
                                    // visit sends it back again until a green square adds one.
                                    mLen = -mPlayers[mN].mPos + 1;
                                    mPlayers[mN].mSpec = true;
                                    break;
                                }
                            }
                            // Squares 57 and 97 restore one heart, up to a cap of 2.
                            if (CGame.IsGreen1(mPlayers[mN].mPos) && mPlayers[mN].mHearts < 2) {
                                mPlayers[mN].mHearts++;
                            }
                        }
                        // Cleared here, so the next turn's landing counts again.
                        mPlayers[mN].mSpec = false;
                        NextMove();
                    }
                    break;
                }
        }
    }

    void NextMove() {
        // Wraps from player 3 back to 0; an AI rolls at once, while the human waits at status 2
        // for a tap.
        if (++mN >= MAX_PLAYERS) {
            mN = 0;
        }
        if (CurrentPlayerIsAI()) {
            StartDice();
        }
        else {
            // The rank is set again here, as the last AI has moved since its roll.
            SetRank();
            ShowInfo(true);
            mStatus = 2;
        }
    }

    int getNextPos(CPlayer cPlayer) {
        // Positive mLen steps forward; any other value steps back.
        return mLen > 0 ? cPlayer.mPos + 1 : cPlayer.mPos - 1;
    }

    void StopDice() {
        // Maps the shown dice frame to a step count; each value 1 to 6 appears once.
        switch (sprDice.frameIndex) {
            case 0: mLen = 5; break;
            case 1: mLen = 6; break;
            case 2: mLen = 2; break;
            case 3: mLen = 1; break;
            case 4: mLen = 3; break;
            case 5: mLen = 4; break;
        }
        mStatus = 1;
        sprDice.visible = false;
        ShowInfo(false);

        if (!CurrentPlayerIsAI()) {
            sprMinus.visible = sprPlus.visible = false;
        }
        else {
            sprMinus.visible = sprPlus.visible = true;
        }

        // A pending skip uses up this turn: the roll is discarded and play passes on.
        if (mPlayers[mN].mSkip > 0) {
            mPlayers[mN].mSkip--;
            NextMove();
            return;
        }

        MovePlayer();
    }

    /// <summary>
    /// Moves the sprite on each axis independently by SPEED·k per tick toward the next point,
    /// treating an axis within 15·k as arrived. With kx = 1 and a 100-pixel gap, nine steps leave
    /// 10 pixels and the tenth call returns true, so diagonal gaps move at 45° and then straight.
    /// </summary>
    bool PlayerMoved() {
        int nextPos = getNextPos(mPlayers[mN]);

        float nx = ((points[nextPos, 0] + POINTS_DX) * CUI.kx);
        float ny = ((points[nextPos, 1] + POINTS_DY) * CUI.ky);

        float dx = 0;
        float dy = 0;

        if (Mathf.Abs(nx - mPlayers[mN].mSpr.position.x) <= 15 * CUI.kx) {
            dx = 0;
        }
        else if (nx < mPlayers[mN].mSpr.position.x) {
            dx = -SPEED * CUI.kx;
        }
        else if (nx > mPlayers[mN].mSpr.position.x) {
            dx = SPEED * CUI.kx;
        }

        if (Mathf.Abs(ny - mPlayers[mN].mSpr.position.y) <= 15 * CUI.ky) {
            dy = 0;
        }
        else if (ny < mPlayers[mN].mSpr.position.y) {
            dy = -SPEED * CUI.ky;
        }
        else if (ny > mPlayers[mN].mSpr.position.y) {
            dy = SPEED * CUI.ky;
        }

        mPlayers[mN].mSpr.position = new Vector2(mPlayers[mN].mSpr.position.x + dx, mPlayers[mN].mSpr.position.y + dy);

        return (Math.Abs(dx) < 0.03f && Math.Abs(dy) < 0.03f);
    }
}
