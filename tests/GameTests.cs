/*
 * Drives the game client through a stepped scene and checks what it shows and sends. Server events
 * go in through Receive, time moves in 0.1 s steps through Frames, and each test then checks
 * emitted socket messages, player objects, animator states and UI text. xUnit creates a new
 * GameTests for each fact, so the field initializer builds a new scene per test. Players are
 * looked up in the static MyNetworkManager.players dictionary, so most tests call Join to register
 * the local player "a" before NewPlayer adds "b". Keyboard, axis and touch input is set through
 * static Input fields before frames are stepped.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// The engine and the game keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Runs once per test instance. The local player's name is "Alice", which the sendusername
    /// payload and the leaderboard rows later echo.
    /// </summary>
    MyNetworkManager manager = Program.BuildScene("Alice", "");
    /// <summary>
    /// Looked up again on each access, so it always refers to the current manager's component.
    /// </summary>
    SocketIOComponent socket => manager.GetComponent<SocketIOComponent>();

    /// <summary>
    /// Each step is 0.1 s. Frames(5) is therefore half a second, and Frames(21) is 2.1 s.
    /// </summary>
    void Frames(int count = 1)
    {
        for (int i = 0; i < count; i++) SceneManager.Step(0.1f);
    }

    /// <summary>
    /// Swapping ' for " lets tests write JSON literals without escaping. One frame is stepped
    /// afterwards so the handler's effects are visible to the asserts that follow.
    /// </summary>
    void Receive(string name, string json)
    {
        socket.Receive(name, new JSONObject(json.Replace('\'', '"')));
        Frames();
    }

    // JSON is written with ' for " here.
    string Sent(string name) => socket.emitted.FindLast(e => e.name == name)?.data.ToString().Replace('"', '\'');

    /// <summary>
    /// The local player "a" joins at p (1,2). The first test expects world position (1,0,2), so p.y
    /// maps to world z. The extra frame lets the spawned player settle before it is returned.
    /// </summary>
    GameObject Join()
    {
        Receive("connected", "{'id':'a','p':{'x':1,'y':2},'f':0.5,'sc':3,'b':1}");
        Frames();
        return MyNetworkManager.players["a"];
    }

    /// <summary>
    /// Adds player "b", named Bo, at (3,4) with score 5 and health 100.
    /// NewPlayerIsTexturedNamedAndListed expects PlayerTexturesTiger[3] on child 6, which matches
    /// 'c':3.
    /// </summary>
    GameObject NewPlayer()
    {
        Receive("newplayer", "{'id':'b','p':{'x':3,'y':4},'m':1,'c':3,'n':'Bo','sc':5,'h':100}");
        Frames();
        return MyNetworkManager.players["b"];
    }

    /// <summary>
    /// Reads _MainTex from the given child's renderer. The child index depends on the model: 0 for
    /// the model Join spawns, 6 for the one NewPlayer spawns.
    /// </summary>
    static Texture TextureOf(GameObject model, int child) => model.transform.GetChild(child).GetComponent<Renderer>().material.GetTexture("_MainTex");

    /// <summary>
    /// Checks only the current state of animator layer 0.
    /// </summary>
    static bool InState(GameObject player, string state) => player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    /// <summary>
    /// OnTriggerEnter is non-public, so it is invoked through reflection with the target's
    /// Collider, standing in for a physics trigger.
    /// </summary>
    static void Hit(GameObject arrow, GameObject target) => typeof(Arrow).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(arrow.GetComponent<Arrow>(), new object[] { target.GetComponent<Collider>() });

    /// <summary>
    /// The 'player' value is the shooter's id, 'id' is the arrow id "r1", and 'c' is the number of
    /// arrows. The direction is +x.
    /// </summary>
    void Launch(string player, int c) => Receive("launcharrow", "{'player':'" + player + "','id':'r1','c':" + c + ",'x':1,'y':0,'z':0,'m':0}");

    /// <summary>
    /// Each pass finds one object named "Arrow" and destroys it, so the next Find must return a
    /// different arrow. The list keeps the order in which Find yields them, and ArrowRules compares
    /// that order against its offsets.
    /// </summary>
    static List<Transform> TakeArrows()
    {
        var arrows = new List<Transform>();
        for (GameObject arrow; (arrow = GameObject.Find("Arrow")) != null; GameObject.Destroy(arrow)) arrows.Add(arrow.transform);
        return arrows;
    }

    /// <summary>
    /// The saved color 2 selects PlayerTextures[2] and is sent as 'c'. 'b':1 shows as bonus text
    /// "1". Only other players' map markers are expected to be active.
    /// </summary>
    [Fact]
    public void JoinSpawnsTheSavedModelAndSendsTheName()
    {
        PlayerPrefs.SetInt("current_color", 2);
        GameObject player = Join();
        Assert.Equal(new Vector3(1, 0, 2), player.transform.position);
        Assert.Same(manager.PlayerTextures[2], TextureOf(player, 0));
        Assert.Equal("{'n':'Alice','m':0,'c':2}", Sent("sendusername"));
        Assert.Equal("#1\tAlice\n", manager.scoreManager.leadersboard.text);
        Assert.Equal("1", manager.BonusContoller.bonusText.text);
        Assert.True(manager.MiniMap.GetComponent<MapCanvasController>().enabled);
        Assert.False(player.GetComponent<MapMarker>().isActive);

        // A reconnect sends "connected" again: the name is sent again, and the earlier session's players and rows go.
        GameObject other = NewPlayer();
        Join();
        // Two sendusername messages named Alice show that the second "connected" sent the name
        // again.
        Assert.Equal(2, socket.emitted.FindAll(e => e.name == "sendusername" && e.data["n"].str == "Alice").Count);
        Assert.Null(GameObject.Find(other.name));
        Assert.Equal("#1\tAlice\n", manager.scoreManager.leadersboard.text);
    }

    /// <summary>
    /// Rows are expected to be ordered by score: Bo with 5 ranks above Alice with 3.
    /// </summary>
    [Fact]
    public void NewPlayerIsTexturedNamedAndListed()
    {
        Join();
        GameObject other = NewPlayer();
        Assert.Equal(new Vector3(3, 0, 4), other.transform.position);
        Assert.Same(manager.PlayerTexturesTiger[3], TextureOf(other, 6));
        Assert.Equal(100, other.GetComponent<Health>().health);
        Assert.True(other.GetComponent<MapMarker>().isActive);
        Assert.Equal("#1\tBo\n#2\tAlice\n", manager.scoreManager.leadersboard.text);
    }

    [Fact]
    public void InputIsSentOnceAndAReceivedMoveMovesThePlayer()
    {
        Join();
        Input.axes["Vertical"] = 1;
        Frames(2);
        // The axis stays at 1 across both frames, yet only one move is expected. The payload holds
        // the input direction and the last known p (1,2).
        Assert.Single(socket.emitted, e => e.name == "move");
        Assert.Equal("{'x':0,'y':0,'z':1,'p':{'x':1,'y':2}}", Sent("move"));

        GameObject other = NewPlayer();
        // A received move sets b's position from p (5,6). The +x direction should turn b toward x
        // and give a positive Turn parameter.
        Receive("move", "{'id':'b','x':1,'y':0,'z':0,'p':{'x':5,'y':6}}");
        Frames();
        Assert.Equal(5, other.transform.position.x);
        Assert.Equal(6, other.transform.position.z);
        Assert.True(other.transform.forward.x > 0);
        Assert.True((float)other.GetComponent<Animator>().parameters["Turn"] > 0);
    }

    [Fact]
    public void PlayerExitRemovesThePlayerAndItsRow()
    {
        Join();
        GameObject other = NewPlayer();
        // Receive's own frame is enough for the entry, the object and the leaderboard row to be
        // gone.
        Receive("playerexit", "{'id':'b'}");
        Assert.False(MyNetworkManager.players.ContainsKey("b"));
        Assert.Null(GameObject.Find(other.name));
        Assert.Equal("#1\tAlice\n", manager.scoreManager.leadersboard.text);
    }

    [Fact]
    public void SpaceAsksForAnArrowAndALocalArrowReportsItsHit()
    {
        Join();
        GameObject other = NewPlayer();
        Input.keysDown.Add(KeyCode.Space);
        Frames();
        // The request carries the local player's facing (+z) and position. The arrow itself only
        // appears once the server answers with launcharrow.
        Assert.Equal("{'x':0,'y':0,'z':1,'p':{'x':1,'y':2}}", Sent("launcharrow"));

        // The shooter is the local player "a", so this arrow may report hits, and "a" should enter
        // the Attack state.
        Launch("a", 1);
        GameObject me = MyNetworkManager.players["a"], arrow = GameObject.Find("Arrow");
        Assert.True(InState(me, "Attack"));
        // Hitting its own shooter reports nothing. Hitting b reports the arrow id and target, and
        // the arrow is expected to be destroyed.
        Hit(arrow, me);
        Assert.Null(Sent("arrowattack"));
        Hit(arrow, other);
        Assert.Equal("{'id':'r1','target':'b'}", Sent("arrowattack"));
        Assert.Null(GameObject.Find("Arrow"));
    }

    [Fact]
    public void ArrowRules()
    {
        GameObject me = Join();
        NewPlayer();
        // c arrows, nudged in x and z; the sixth repeats the first
        Launch("b", 6);
        Frames();
        float[] dx = { 0, 0.01f, -0.01f, -0.01f, -0.01f, 0 }, dz = { 0, 0, 0, 0.01f, -0.01f, 0 };
        List<Transform> arrows = TakeArrows();
        Assert.Equal(6, arrows.Count);
        for (int i = 0; i < 6; i++)
        {
            // The displacement from b's spawn point, divided by 2, is compared to 4 decimals. For
            // example, the second arrow should be at x = 3 + 2 × 1.01 = 5.02 and z = 4.
            Assert.Equal(1 + dx[i], (arrows[i].position.x - 3) / 2, 4);
            Assert.Equal(dz[i], (arrows[i].position.z - 4) / 2, 4);
        }

        // another player's arrow reports nothing
        Launch("b", 1);
        // An arrow shot by b that hits the local player sends no arrowattack.
        Hit(GameObject.Find("Arrow"), me);
        Assert.Null(Sent("arrowattack"));

        // no second shot within the launch interval (0.5 s)
        Input.keysDown.Add(KeyCode.Space);
        Frames();
        // The second press comes 0.1 s after the first, inside the interval, so even after five
        // more frames only one launcharrow is expected.
        Input.keysDown.Add(KeyCode.Space);
        Frames(5);
        Assert.Single(socket.emitted, e => e.name == "launcharrow");
        // This press comes 0.6 s of stepping after the first, so a second launcharrow is expected.
        Input.keysDown.Add(KeyCode.Space);
        Frames();
        Assert.Equal(2, socket.emitted.FindAll(e => e.name == "launcharrow").Count);
    }

    [Fact]
    public void TakeDamageSetsHealthAndPlaysHitOnlyWhenItDrops()
    {
        Join();
        GameObject other = NewPlayer();
        // Health already at 100 must not play Hit. Only the drop to 80 does.
        Receive("takedamage", "{'id':'b','h':100}");
        Assert.False(InState(other, "Hit"));
        Receive("takedamage", "{'id':'b','h':80}");
        Assert.Equal(80, other.GetComponent<Health>().health);
        Assert.True(InState(other, "Hit"));
    }

    [Fact]
    public void RefreshUpdatesTheLocalPlayersBonusPrivilegesHealthAndScore()
    {
        GameObject me = Join();
        // s and the a fields c, d and f fill the four privilege texts in that order. h sets
        // health, and sc sets both Score and the leaderboard score column.
        Receive("playerreflesh", "{'id':'a','f':0.3,'b':2,'s':1,'a':{'c':2,'d':3,'f':4},'h':90,'sc':7}");
        Assert.Equal("2", manager.BonusContoller.bonusText.text);
        Assert.Equal(new[] { "1", "2", "3", "4" }, System.Array.ConvertAll(manager.BonusContoller.privilegeTexts, t => t.text));
        Assert.Equal(90, me.GetComponent<Health>().health);
        Assert.Equal(7, me.GetComponent<ThirdPersonUserControl>().Score);
        Assert.Equal("7\n", manager.scoreManager.leadersboardScore.text);
    }

    [Fact]
    public void PrivilegeButtonSendsUseBonusOnlyWithABonus()
    {
        Join();
        // Join gave a bonus of 1, so this press is allowed and sends usebonus.
        manager.BonusContoller.OnPrivilege(2);
        Assert.Equal("{'id':2}", Sent("usebonus"));
        var log = new StringWriter();
        // The console is redirected so the log line written for the received usebonus can be
        // checked.
        System.Console.SetOut(log);
        Receive("usebonus", "{'id':2}");
        Assert.Contains("Use Bonus {\"id\":2}", log.ToString());

        // This refresh sets the bonus 'b' to 0. The next press must send nothing, which leaves the
        // single usebonus sent earlier.
        Receive("playerreflesh", "{'id':'a','f':0.3,'b':0,'s':1,'a':{'c':2,'d':3,'f':4},'h':90,'sc':7}");
        manager.BonusContoller.OnPrivilege(1);
        Assert.Single(socket.emitted, e => e.name == "usebonus");
    }

    [Fact]
    public void DeadPlayerLosesItsRowDiesAndIsRemoved()
    {
        Join();
        GameObject other = NewPlayer();
        // The row goes at once, but the object stays while the Die state plays. It is expected to
        // be gone after 2.1 more seconds.
        Receive("playerdead", "{'id':'b'}");
        Assert.Equal("#1\tAlice\n", manager.scoreManager.leadersboard.text);
        Assert.True(InState(other, "Die"));
        Assert.NotNull(GameObject.Find(other.name));
        Frames(21);
        Assert.Null(GameObject.Find(other.name));
    }

    [Fact]
    public void BotTargetIsSpawnedReportedAndRemoved()
    {
        Join();
        // The target should appear at x=7, z=8, raised 0.05 above the ground.
        Receive("newbottarget", "{'id':'t1','t':1,'x':7,'y':8}");
        GameObject bot = GameObject.Find("BotTarget");
        Assert.Equal(new Vector3(7, 0.05f, 8), bot.transform.position);
        Launch("a", 1);
        // The local player's arrow hitting the target reports it with hitbottarget. The server's
        // bottargethitted then removes it.
        Hit(GameObject.Find("Arrow"), bot);
        Assert.Equal("{'id':'t1','l':1}", Sent("hitbottarget"));
        Receive("bottargethitted", "{'id':'t1'}");
        Assert.Null(GameObject.Find("BotTarget"));
    }

    [Fact]
    public void EscapeAndDisconnectLeaveForTheStartScene()
    {
        var log = new StringWriter();
        System.Console.SetOut(log);
        // The first frame runs without Escape. The next frame, with Escape down, is expected to
        // load "start" and log the interstitial.
        Frames();
        Input.keysDown.Add(KeyCode.Escape);
        Frames();
        Assert.Equal("start", SceneManager.loadedScene);
        Assert.Contains("Interstitial shown", log.ToString());

        // Clearing the scene name makes sure the next assertion sees the load caused by the
        // disconnect, not the one left by Escape.
        SceneManager.loadedScene = null;
        Username.isConnected = true;
        Receive("disconnect", "{}");
        Assert.Equal("start", SceneManager.loadedScene);
        Assert.False(Username.isConnected);
    }

    [Fact]
    public void LeaderboardShowsTheTopRowsAndMyRankOfAll()
    {
        // Set before anyone joins, so only one row is listed. The rank still counts every player:
        // Alice's 3 is below Bo's 5, giving "2 of 2".
        manager.scoreManager.maxPlayerCount = 1;
        Join();
        NewPlayer();
        Assert.Equal("#1\tBo\n", manager.scoreManager.leadersboard.text);
        Assert.Equal("5\n", manager.scoreManager.leadersboardScore.text);
        Assert.Equal("My Score:\t3\nMy rank:\t2 of 2", manager.scoreManager.myScoreAndRank.text);
    }

    /// <summary>
    /// Wires a Selection to the manager's prefabs and textures. The four color objects are ordered
    /// blue, green, purple, red, so red is index 3, which is the value later saved as
    /// current_color. One frame lets the selection initialise.
    /// </summary>
    Selection SelectionScene()
    {
        Selection selection = new GameObject("Selection").AddComponent<Selection>();
        selection.players = manager.PlayerPrefabs;
        selection.texturesArcher = manager.PlayerTextures;
        selection.texturesTiger = manager.PlayerTexturesTiger;
        selection.selectiionColors = new[] { new GameObject("blue"), new GameObject("green"), new GameObject("purple"), new GameObject("red") };
        Frames();
        return selection;
    }

    [Fact]
    public void SelectionWrapsTexturesAndSaves()
    {
        Selection selection = SelectionScene();
        // After red is chosen, next moves to prefab 1 with tiger texture 3. Next again wraps to
        // prefab 0, and a third next leaves prefab 0 inactive.
        selection.onRedColorSelected(true);
        selection.onNext();
        Assert.Same(manager.PlayerTexturesTiger[3], TextureOf(manager.PlayerPrefabs[1], 6));
        selection.onNext();
        Assert.True(manager.PlayerPrefabs[0].activeSelf);
        selection.onNext();
        Assert.False(manager.PlayerPrefabs[0].activeSelf);
        Assert.True(selection.selectiionColors[3].activeSelf);
        Assert.False(selection.selectiionColors[0].activeSelf);
        // Saving stores prefab 1 and color 3, then returns to "start".
        selection.OnSave();
        Assert.Equal(1, PlayerPrefs.GetInt("current_user", -1));
        Assert.Equal(3, PlayerPrefs.GetInt("current_color", -1));
        Assert.Equal("start", SceneManager.loadedScene);
    }

    [Fact]
    public void SelectionRules()
    {
        Selection selection = SelectionScene();
        // Purple is index 2. Previous from prefab 0 wraps to prefab 1 and applies tiger texture 2.
        selection.onPurpleColorSelected(true);
        selection.onPrevious();
        Assert.True(manager.PlayerPrefabs[1].activeSelf);
        Assert.Same(manager.PlayerTexturesTiger[2], TextureOf(manager.PlayerPrefabs[1], 6));
        // Going back loads "start" without storing current_user, so reading it returns the default
        // -1.
        selection.OnBack();
        Assert.Equal("start", SceneManager.loadedScene);
        Assert.Equal(-1, PlayerPrefs.GetInt("current_user", -1));
    }

    /// <summary>
    /// The first touch stays at the origin. The second ends at `to` after moving by `to - from`, so
    /// the gap between the touches changes from `from` to `to`. For example, 200 to 198 brings them
    /// 2 units closer.
    /// </summary>
    static void Pinch(float from, float to) => Input.touches = new[]
    {
        new Touch(),
        new Touch { position = new Vector2(to, 0), deltaPosition = new Vector2(to - from, 0) },
    };

    [Fact]
    public void PinchChangesTheFieldOfView()
    {
        // With the field of view at 15, bringing the touches 2 units closer is expected to widen
        // it to 16.
        Camera.main.fieldOfView = 15;
        Pinch(200, 198);
        Frames();
        Assert.Equal(16, Camera.main.fieldOfView);
    }

    [Fact]
    public void PinchRules()
    {
        // A 20-unit inward pinch is expected to give 20, and a 20-unit outward pinch 12. A single
        // touch leaves it unchanged.
        Pinch(200, 180);
        Frames();
        Assert.Equal(20, Camera.main.fieldOfView);
        Pinch(180, 200);
        Frames();
        Assert.Equal(12, Camera.main.fieldOfView);
        Input.touches = new[] { new Touch { deltaPosition = new Vector2(50, 0) } };
        Frames();
        Assert.Equal(12, Camera.main.fieldOfView);
        // In orthographic mode the pinch changes orthographicSize instead of the field of view,
        // and 0.1 is the expected result.
        Camera.main.orthographic = true;
        Pinch(180, 200);
        Frames();
        Assert.Equal(0.1f, Camera.main.orthographicSize);
    }

    [Fact]
    public void CameraAndMinimapFollowThePlayer()
    {
        GameObject me = Join();
        Receive("move", "{'id':'a','x':0,'y':0,'z':0,'p':{'x':5,'y':6}}");
        // The main camera should sit at the player's position plus its offset. The minimap camera
        // should be straight above (5,6) at height 30.
        Assert.Equal(me.transform.position + Camera.main.GetComponent<CameraController>().offset, Camera.main.transform.position);
        Transform map = manager.MiniMap.GetComponent<MapCanvasController>().mapCamera;
        Assert.Equal(new Vector3(5, 30, 6), map.position);
    }

    [Fact]
    public void CharacterMoveDrivesTheAnimatorGroundedAirborneAndCrouched()
    {
        Join();
        GameObject other = NewPlayer();
        var character = other.GetComponent<ThirdPersonCharacter>();
        Animator animator = other.GetComponent<Animator>();
        // Crouching halves the capsule height from 2 to 1, and moving again without crouch
        // restores it. Lifting the player to y=1 should clear OnGround and start a fall.
        character.Move(new Vector3(0, 0, 1), true, false);
        Assert.Equal(1f, animator.parameters["Forward"]);
        Assert.Equal(true, animator.parameters["Crouch"]);
        Assert.Equal(1f, other.GetComponent<CapsuleCollider>().height);
        character.Move(new Vector3(0, 0, 1), false, false);
        Assert.Equal(2f, other.GetComponent<CapsuleCollider>().height);
        other.transform.position = new Vector3(0, 1, 0);
        character.Move(Vector3.zero, false, false);
        Assert.Equal(false, animator.parameters["OnGround"]);
        Assert.True(other.GetComponent<Rigidbody>().velocity.y < 0);
    }

    [Fact]
    public void CharacterRules()
    {
        Join();
        GameObject other = NewPlayer();
        var character = other.GetComponent<ThirdPersonCharacter>();
        Rigidbody body = other.GetComponent<Rigidbody>();
        // Attach blocks movement until the attack is over
        character.Attach();
        character.Move(new Vector3(1, 0, 0), false, false);
        Assert.Equal(Vector3.forward, other.transform.forward);
        Frames(11);
        character.Move(new Vector3(1, 0, 0), false, false);
        Assert.True(other.transform.forward.x > 0);

        // a jump needs the ground and the Grounded state
        character.Hit();
        character.Move(Vector3.zero, false, true);
        Assert.Equal(0, body.velocity.y);
        other.transform.position = new Vector3(0, 1, 0);
        Frames(11);
        character.Move(Vector3.zero, false, true);
        Assert.True(body.velocity.y < 0);
        other.transform.position = Vector3.zero;
        character.Move(Vector3.zero, false, true);
        Assert.Equal(12, body.velocity.y);
    }
}
