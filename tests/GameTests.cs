/*
 * Plays the game through Host one simulated frame at a time, with cloud data kept in a fresh
 * temporary store for each test. Tests place tokens directly, force the dice face, and read the
 * private player array by reflection. xUnit builds a new instance for each test, so the Host field
 * resets the shared static clock and scene before every test.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    // The dice frame that StopDice turns into each face 1..6.
    static readonly int[] FRAME_OF = { -1, 3, 2, 4, 5, 0, 1 };

    Host host = new Host();

    /// <summary>
    /// Points APP42_STORE at a new folder holding the given collections of DBGX.
    /// </summary>
    static string Store(params string[] collectionsAndJson) {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(Path.Combine(dir, "DBGX"));
        for (int i = 0; i < collectionsAndJson.Length; i += 2) {
            File.WriteAllText(Path.Combine(dir, "DBGX", collectionsAndJson[i] + ".json"), collectionsAndJson[i + 1]);
        }
        Environment.SetEnvironmentVariable("APP42_STORE", dir);
        return dir;
    }

    /// <summary>
    /// A name with no object gives null through the cast.
    /// </summary>
    static T Get<T>(string name) where T : OTObject {
        return (T)OT.ObjectByName(name);
    }

    /// <summary>
    /// The cap of 100000 frames (2000 simulated seconds) makes a condition that never holds fail
    /// the assertion instead of hanging the run.
    /// </summary>
    void Until(Func<bool> done) {
        for (int i = 0; i < 100000 && !done(); i++) host.Frame();
        Assert.True(done());
    }

    /// <summary>
    /// The splash is still up at 13.9 s and gone at 14.1 s, as the first test shows. The extra
    /// Frame runs the board's Start, so mPlayers is filled before it is read.
    /// </summary>
    CPlayer[] StartMain() {
        host.Wait(14.1f);
        Assert.Equal("MAIN", host.scene);
        host.Frame();
        return (CPlayer[])typeof(scrMAIN).GetField("mPlayers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host.script);
    }

    /// <summary>
    /// Fixes the face of the dice that is spinning and waits until that move is over.
    /// </summary>
    void Roll(int face) {
        // Waits through 3 s of spinning before forcing the face. The move counts as over once the
        // dice is hidden and then the next dice, the rank text, or a win or lose sprite appears.
        OTSprite dice = Get<OTSprite>("sprDice");
        Until(() => dice.visible);
        host.Wait(3);
        dice.frameIndex = FRAME_OF[face];
        Until(() => !dice.visible);
        Until(() => dice.visible || Get<OTObject>("txtRUS").visible || Get<OTObject>("sprWin").visible || Get<OTObject>("sprLose").visible);
    }

    [Fact]
    public void SplashShowsTheNewsThenLoadsMain() {
        // The stored text ends with a quote mark, escaped in the JSON.
        Store("game_news", "[{\"game_id\": \"any\", \"news\": \"" + CUI.re("Ход 1|Go \"1\"").Replace("\"", "\\\"") + "\"}]");
        // On the first frame the logo is hidden. By 7.1 s the logo and the news text are shown,
        // with the '|' in the stored text appearing as a line break.
        host.Frame();
        Assert.False(Get<OTObject>("sprLogo").visible);
        host.Wait(7.1f);
        Assert.True(Get<OTObject>("sprLogo").visible);
        Assert.True(Get<OTObject>("txtRUS").visible);
        Assert.Equal(CUI.r2u("НОВОСТИ news.example\n\nХод 1\nGo \"1\""), Get<OTTextSprite>("txtRUS").text);
        host.Wait(6.8f);
        Assert.Equal("START", host.scene);
        host.Wait(0.2f);
        Assert.Equal("MAIN", host.scene);
    }

    [Fact]
    public void EachStartOfMainCountsOneLaunch() {
        // A single launch raises the stored counter from 41 to 42.
        string dir = Store("game_stat", "[{\"game_id\": \"id_gvars\", \"stat\": \"41\"}]");
        StartMain();
        Assert.Contains("\"stat\": \"42\"", File.ReadAllText(Path.Combine(dir, "DBGX", "game_stat.json")));
    }

    [Fact]
    public void WithNoDocumentTheGameStartsWithoutNews() {
        // The loads give NIL both when no document matches and when the game_news collection does
        // not exist. The update leaves the file as it was, and the splash shows only its heading.
        string dir = Store("game_stat", "[{\"game_id\": \"other\", \"stat\": \"5\"}]");
        GXGame.InitCloud();
        Assert.Equal(GXGame.NIL, GXGame.loadField("game_stat", "game_id", "id_gvars", "stat"));
        Assert.Equal(GXGame.NIL, GXGame.loadField("game_news", "game_id", "any", "news"));
        GXGame.updateStats("id_gvars", "6");
        Assert.Contains("\"stat\": \"5\"", File.ReadAllText(Path.Combine(dir, "DBGX", "game_stat.json")));

        host.Wait(7.1f);
        Assert.Equal(CUI.r2u("НОВОСТИ news.example\n\n"), Get<OTTextSprite>("txtRUS").text);
        StartMain();
        host.Run("tap");
        Assert.True(Get<OTObject>("sprDice").visible);
    }

    [Fact]
    public void AIsFollowByThemselvesThenTheHumanSeesRankAndHearts() {
        // Player 3 is the human. Players 0, 1 and 2 roll 3, 1 and 4 in turn without any tap.
        CPlayer[] p = StartMain();
        p[3].SetTo(3);
        host.Run("tap");
        Roll(3);
        Assert.Equal(3, p[0].mPos);
        Roll(1);
        Roll(4);
        Assert.Equal(new[] { 3, 1, 4 }, new[] { p[0].mPos, p[1].mPos, p[2].mPos });
        // A token sits at its square's entry in the points table, shifted by POINTS_DX and
        // POINTS_DY.
        Assert.Equal(new Vector2(scrMAIN.points[4, 0] + scrMAIN.POINTS_DX, scrMAIN.points[4, 1] + scrMAIN.POINTS_DY), p[2].mSpr.position);
        // Human at 3: the tie with player 0 and player 2 count as ahead, player 1 is behind.
        Assert.True(Get<OTObject>("txtRUS").visible);
        // At square 3 the human is third, because the tie at 3 and the token at 4 both rank ahead.
        Assert.Equal("ВЫ 3Й", Get<OTTextSprite>("txtRUS").text);
        Assert.True(Get<OTObject>("ser1").visible && Get<OTObject>("ser2").visible);

        host.Run("tap");
        Roll(2);
        Assert.Equal(5, p[3].mPos);
        Assert.False(Get<OTObject>("txtRUS").visible);
    }

    [Fact]
    public void LaddersAndSnakesMoveTheTokenAndItsLandingDoesNothingMore() {
        // After rolls of 1, the tokens land on squares 21, 24 and 76, which move them to 25, 10
        // and 42.
        CPlayer[] p = StartMain();
        p[0].SetTo(20);
        p[1].SetTo(23);
        p[2].SetTo(75);
        host.Run("tap");
        Roll(1);
        Roll(1);
        Roll(1);
        Assert.Equal(new[] { 25, 10, 42 }, new[] { p[0].mPos, p[1].mPos, p[2].mPos });
    }

    [Fact]
    public void TrapsCostAHeartAndHealSquaresGiveOneBackUpToTwo() {
        // Square 13 leaves player 0 with one heart. Squares 57 and 97 both end at two hearts, and
        // player 2 rises from one to two.
        CPlayer[] p = StartMain();
        p[0].SetTo(12);
        p[1].SetTo(56);
        p[2].SetTo(96);
        p[2].mHearts = 1;
        host.Run("tap");
        Roll(1);
        Roll(1);
        Roll(1);
        Assert.Equal(new[] { 13, 1, 57, 2, 97, 2 }, new[] { p[0].mPos, p[0].mHearts, p[1].mPos, p[1].mHearts, p[2].mPos, p[2].mHearts });

        // With no heart left, a trap sends the token back to square 1.
        p[3].SetTo(50);
        // A trap on square 51 with one heart left ends with the token on square 1 and no hearts.
        p[3].mHearts = 1;
        host.Run("tap");
        Roll(1);
        Assert.Equal(new[] { 1, 0 }, new[] { p[3].mPos, p[3].mHearts });
    }

    [Fact]
    public void Square120EndsTheGameAndATapStartsANewOne() {
        // A roll of 6 from 118 reaches 120. Because a player other than the human won, sprLose
        // shows.
        CPlayer[] p = StartMain();
        p[0].SetTo(118);
        host.Run("tap");
        Roll(6);
        Assert.Equal(120, p[0].mPos);
        Assert.True(Get<OTObject>("sprLose").visible);
        Assert.False(Get<OTObject>("sprWin").visible);

        host.Run("tap");
        Assert.All(p, player => Assert.Equal(0, player.mPos));
        Assert.False(Get<OTObject>("sprLose").visible);

        p[3].SetTo(119);
        host.Run("tap");
        // The rank text showing means the other three players have moved, so the next tap is the
        // human's turn.
        Until(() => Get<OTObject>("txtRUS").visible);
        host.Run("tap");
        Roll(1);
        Assert.True(Get<OTObject>("sprWin").visible);
    }

    [Fact]
    public void ZoomButtonsStepTheViewWithinMinusOneToOne() {
        // The assertions fit a start of -0.2 and a step of 0.01: plus gives -0.19, then two
        // minuses give -0.21. Zoom stays at 1 or -1 when stepped past either bound.
        StartMain();
        host.Run("tap sprPlus");
        Assert.Equal(-0.19f, OT.view.zoom, 4);
        host.Run("tap sprMinus");
        host.Run("tap sprMinus");
        Assert.Equal(-0.21f, OT.view.zoom, 4);
        OT.view.zoom = 1;
        host.Run("tap sprPlus");
        Assert.Equal(1, OT.view.zoom);
        OT.view.zoom = -1;
        host.Run("tap sprMinus");
        Assert.Equal(-1, OT.view.zoom);
    }

    [Fact]
    public void EscapeQuits() {
        StartMain();
        host.Run("esc");
        Assert.True(Application.quitting);
    }

    [Fact]
    public void NewsCodecRoundTripsAndDropsATrailingOddChar() {
        // The three-character input "aXb" decodes to "X", so the final unpaired character is
        // dropped.
        Assert.Equal("bBax", CUI.re("Бx"));
        Assert.Equal("Ход 1|Go!", CUI.er(CUI.re("Ход 1|Go!")));
        Assert.Equal("X", CUI.er("aXb"));
        Assert.Equal("\u00c1\u00ffx", CUI.r2u("Бяx"));
    }
}
