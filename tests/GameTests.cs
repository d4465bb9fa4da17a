/*
 * Each test plays the game through a text-command host and checks two outputs: the status line
 * returned by the last command and the text written to the console. The constructor gives every
 * test a fresh start by capturing the console, zeroing the static death counter and starting the
 * host, in that order. Commands such as click, wait, touch, move, jump and drop then run one after
 * another through Run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test drives the example's host, as a player would.
public class GameTests
{
    /// <summary>
    /// Collects all console output of one test, so assertions can search it for sound cues such as
    /// "plays pickup" and for error text.
    /// </summary>
    private readonly StringWriter console = new StringWriter();

    public GameTests()
    {
        // Redirected before Host.Start so that output written during startup is captured too.
        System.Console.SetOut(console);
        // numDeaths is static and would otherwise carry over from earlier tests, which breaks the
        // expected deaths=1, 2, 3.
        GameController.numDeaths = 0;
        Host.Start();
    }

    /// <summary>
    /// ToArray makes every command run in order, because Last on a Select over an array may compute
    /// only the final element; only the last command's reply is returned.
    /// </summary>
    private static string Run(params string[] commands) => commands.Select(Host.Command).ToArray().Last();
    private static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// Counts every ParticleSystem in the scene that is currently playing, whatever object it sits
    /// on.
    /// </summary>
    private static int Playing() => Object.FindObjectsByType<ParticleSystem>(FindObjectsSortMode.None).Count(p => p.isPlaying);

    [Fact]
    public void MenusAndLevelSelectLoadTheirScenes()
    {
        // Level 7 has no scene, so the menu stays on LevelSelectMenu and an error naming Level7 is
        // printed.
        Assert.Contains("scene=LevelSelectMenu", Run("click LevelSelect", "click SelectLevel 7"));
        Assert.Contains("Error: Scene 'Level7'", console.ToString());
        // The expected clocks fit steps of about a fiftieth of a second: 60 waits read 00:01, and
        // 3101 waits read 01:02.
        Assert.Contains("scene=Level2 time=00:01", Run("click SelectLevel 2", "wait 60"));
        Assert.Equal("scene=MainMenu", Run("click ReturnToMain"));
        Assert.Contains("scene=Level1", Run("click PlayGame", "wait 10"));
        Run("click ReturnToMain", "click QuitGame");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void MovingTurnsThePlayerAndTheWornMask()
    {
        Run("click PlayGame", "wait 1", "touch Player JumpMask");
        Assert.Contains("velocity=(-5.00,0.00) facing=left", Run("move -1"));
        Assert.True(Find("Player").GetComponent<SpriteRenderer>().flipX);
        // The worn mask's local x offset mirrors with facing: 0.2 to the right and -0.2 to the
        // left.
        Assert.Equal(-0.2f, Find("JumpMask").transform.localPosition.x);
        Assert.Contains("velocity=(5.00,0.00) facing=right", Run("move 1"));
        Assert.False(Find("Player").GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(0.2f, Find("JumpMask").transform.localPosition.x);
    }

    [Fact]
    public void JumpMaskGivesOneAirJump()
    {
        Assert.Contains("extraJumps=1 masks=JumpMask", Run("click PlayGame", "wait 1", "touch Player JumpMask"));
        Transform mask = Find("JumpMask").transform;
        Assert.Equal(Find("Player").transform, mask.parent);
        Assert.Contains("plays pickup", console.ToString());
        float y = mask.localPosition.y;
        // While the mask is worn, its local height keeps changing.
        Run("wait 3");
        Assert.NotEqual(y, mask.localPosition.y);
        // The player is placed at height 5, so this jump is made in the air and uses up the one
        // extra jump.
        Assert.Contains("velocity=(0.00,10.00)", Run("place Player 0 5", "jump"));
        Assert.True(Find("GroundCheck").transform.Find("action(Clone)").GetComponent<ParticleSystem>().isPlaying);
        // The velocity is zeroed so the second air jump is seen to do nothing.
        Find("Player").GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
        Assert.Contains("velocity=(0.00,0.00)", Run("jump"));
        Assert.Contains("extraJumps=0 masks= ", Run("drop"));
        Assert.Null(mask.parent);
    }

    [Fact]
    public void DashWorksOnlyWhileTheDashMaskIsWorn()
    {
        Assert.Contains("velocity=(0.00,0.00)", Run("click PlayGame", "wait 1", "dash"));
        // Dash sets an x velocity of 15, and its effect is spawned under LeftWallCheck.
        Assert.Contains("velocity=(15.00,0.00)", Run("touch Player DashMask", "dash", "wait 5"));
        Assert.NotNull(Find("LeftWallCheck").transform.Find("action(Clone)"));
        Assert.Contains("velocity=(0.00,0.00)", Run("wait 10", "drop", "dash"));
    }

    [Fact]
    public void GravityMaskFlipsTheOtherMasksGravity()
    {
        Run("click PlayGame");
        // The effect's own position is moved to the origin, so the next check shows that the clone
        // is placed at the mask and not at that position.
        Find("GravityMask").GetComponent<GravityMask>().action.transform.position = new Vector3(0, 0, 0);
        Run("wait 1", "touch Player GravityMask");
        Transform mask = Find("GravityMask").transform;
        Assert.Equal(mask.position, mask.Find("action(Clone)").position);
        // Wearing GravityMask sets the other masks' gravityScale to -1 and leaves its own at 1;
        // dropping it puts 1 back.
        Assert.Equal(-1f, Find("JumpMask").GetComponent<Rigidbody2D>().gravityScale);
        Assert.Equal(1f, Find("GravityMask").GetComponent<Rigidbody2D>().gravityScale);
        Assert.Contains("plays gravity", console.ToString());
        Run("drop");
        Assert.Equal(1f, Find("JumpMask").GetComponent<Rigidbody2D>().gravityScale);
    }

    [Fact]
    public void GoldenMaskOnlyShowsParticles()
    {
        Assert.Contains("extraJumps=0 masks=GoldenMask", Run("click PlayGame", "wait 1", "touch Player GoldenMask"));
        Assert.Equal(1, Playing());
        Run("jump");
        // The jump adds its own effect to the golden mask's one.
        Assert.Equal(2, Playing());
    }

    [Fact]
    public void BatKillsThePlayerAndDeathsCountAcrossRestartsAndLevels()
    {
        Assert.Contains("health=0", Run("click PlayGame", "wait 1", "touch Player Bat"));
        // A dead player cannot move.
        Assert.Contains("velocity=(0.00,0.00)", Run("move 1"));
        Assert.Contains("scene=Level1 time=00:00 deaths=1", Run("wait 30"));
        // Only the Player reaching Finish loads the next level, and the death count goes on across
        // levels.
        Assert.Contains("scene=Level2 time=00:00 deaths=2", Run("touch Player Finish", "wait 1", "touch Player Bat", "wait 30"));
        Object.Destroy(AudioController.Instance.gameObject);
        // Destroy is deferred and leaves the static field set, so Instance is cleared by hand; the
        // next death must then run with no audio controller and print no error.
        AudioController.Instance = null;
        Assert.Contains("deaths=3", Run("wait 1", "touch Player GravityMask", "touch Player Bat", "wait 30"));
        Assert.DoesNotContain("error:", console.ToString());
    }

    [Fact]
    public void MusicFadesInAndOutAroundADeath()
    {
        Run("click PlayGame", "wait 13");
        // Music fades in, reaches 0.5, fades down after a death and then back up; the death sound
        // plays only once.
        Assert.InRange(AudioController.Instance.musicSource.volume, 0.1f, 0.4f);
        Run("wait 20");
        Assert.Equal(0.5f, AudioController.Instance.musicSource.volume);
        Run("touch Player Bat", "wait 20");
        Assert.InRange(AudioController.Instance.musicSource.volume, 0.1f, 0.4f);
        Run("wait 60");
        Assert.Equal(0.5f, AudioController.Instance.musicSource.volume);
        Assert.Single(console.ToString().Split('\n'), l => l.StartsWith("plays death"));
    }

    [Fact]
    public void ReadmeInspectorDrawsCommentThenDescription()
    {
        // The readme command splits at "|" into a comment and a description; an empty description
        // still draws an empty label, and each draw marks Readme dirty.
        Run("readme Made for level designers | Open a level from the Scenes folder", "readme Empty |");
        Assert.Equal("[help box None] Made for level designers\n[label] Open a level from the Scenes folder\n[dirty] Readme\n"
            + "[help box None] Empty\n[label] \n[dirty] Readme\n", console.ToString());
    }

    [Fact]
    public void StopwatchRunsAndStopsWhenTheGameIsOver()
    {
        Assert.Contains("time=00:00", Run("click PlayGame", "wait 1"));
        Assert.Contains("time=01:02", Run("wait 3100"));
        // After a death the stopwatch stays at its last reading.
        Assert.Contains("time=01:02", Run("touch Player Bat", "wait 20"));
    }

    [Fact]
    public void PauseStopsTheClockExceptDuringTheDeathSequence()
    {
        // The 100 waits while paused add no time.
        Assert.Contains("time=00:01 deaths=0 paused=True", Run("click PlayGame", "wait 60", "escape", "wait 100"));
        Assert.Contains("time=00:02 deaths=0 paused=False", Run("escape", "wait 60"));
        // Escape during the death sequence does not pause.
        Assert.Contains("paused=False", Run("touch Player Bat", "escape"));
    }

    [Fact]
    public void RestartPutsTheLevelBack()
    {
        // Restart puts back time zero and the start positions of both the player and the picked-up
        // mask.
        string state = Run("click PlayGame", "wait 60", "place Player 3 3", "touch Player JumpMask", "restart", "wait 1");
        Assert.Contains("scene=Level1 time=00:00 deaths=0", state);
        Assert.Equal(new Vector3(0, 1, 0), Find("Player").transform.position);
        Assert.Equal(new Vector3(2, 1, 0), Find("JumpMask").transform.position);
    }

    [Fact]
    public void FinishLoadsTheNextLevelThenTheMainMenu()
    {
        Assert.Contains("scene=Level1", Run("click PlayGame", "wait 1", "touch Bat Finish"));
        Assert.Contains("scene=Level2", Run("touch Player Finish"));
        // Finishing the last level returns to MainMenu.
        Assert.Equal("scene=MainMenu", Run("wait 1", "touch Player Finish"));
    }

    [Fact]
    public void BatBouncesOffTheGroundLayerOnly()
    {
        // A contact with the Player leaves the bat's course unchanged.
        Assert.Contains("bat=(6.95,0.83)", Run("click PlayGame", "wait 1", "contact Bat -1 0 Player", "wait 1"));
        // Two wall contacts in a row leave the course as it was, while a single one mirrors it and
        // flips both the sprite and the animation.
        Assert.Contains("bat=(6.95,0.83)", Run("contact Bat -1 0 RightWall", "contact Bat 1 0 LeftWall", "wait 1"));
        Assert.Contains("bat=(-6.95,0.83)", Run("contact Bat -1 0 RightWall", "wait 1"));
        Assert.True(Find("Bat").GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(-1f, Find("Bat").GetComponent<Animator>().speed);
        Assert.Contains("bat=(6.79,-1.70)", Run("wait 1", "contact Bat 1 -1 Ground", "wait 1"));
    }
}
