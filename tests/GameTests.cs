using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's state is static: one class, so the tests run one at a time.
public class GameTests
{
    /// <summary>
    /// Single throws unless exactly one exists, so a test also fails when a clone is left beside
    /// its original.
    /// </summary>
    static PlayerController Player()
    {
        return Object.FindObjectsOfType<PlayerController>().Single();
    }

    static BlockBehaviour Block()
    {
        return Object.FindObjectsOfType<BlockBehaviour>().Single();
    }

    /// <summary>
    /// The indexer throws for a parameter the scripts never set.
    /// </summary>
    static object Anim(string name)
    {
        return Player().GetComponent<Animator>().values[name];
    }

    static void AssertDrawnSticker(BlockBehaviour block)
    {
        // The block must sit on a whole-numbered column from -3 to 3. Its sprite must be the very
        // Sprite of a sticker whose tag matches the block's, so sprite and tag come from the same
        // draw.
        var x = block.transform.position.x;
        Assert.True(x >= -3 && x <= 3 && x == (int)x);
        var sprite = block.GetComponent<SpriteRenderer>().sprite;
        Assert.Contains(block.stickers, s => s.sprite == sprite && s.tag == block.tag);
    }

    // Returns the animator's Horizontal while pressed.
    static object Press(float horizontal, float vertical)
    {
        // Unlike Game.Press, this sets both axes together for the one held frame, so a test can
        // hold a diagonal.
        Engine.SetAxis("Horizontal", horizontal);
        Engine.SetAxis("Vertical", vertical);
        Engine.Frame(Game.FrameLength);
        var pressed = Anim("Horizontal");
        Engine.SetAxis("Horizontal", 0);
        Engine.SetAxis("Vertical", 0);
        Game.Command("wait 0.4");
        return pressed;
    }

    // Drops the next block onto the player with this tag; its clone is parked out of reach.
    static void Catch(string tag)
    {
        var block = Block();
        block.transform.position = new Vector3(0, 5, 0);
        Engine.Frame(Game.FrameLength);
        // The tag is set after one frame has run; in the first frame after a scene loads, the
        // scripts also get Start.
        block.gameObject.tag = tag;
        // The loop stops as soon as Destroy takes the block out of the engine's list, or after 60
        // frames (1.2 s).
        for(int i = 0; i < 60 && Object.FindObjectsOfType<BlockBehaviour>().Contains(block); i++){
            Engine.Frame(Game.FrameLength);
        }
        foreach(var clone in Object.FindObjectsOfType<BlockBehaviour>()){
            // At x = 10 the clone is more than one unit from the player, so it can make no
            // contact.
            clone.transform.position = new Vector3(10, 5, 0);
        }
    }

    [Fact]
    public void BlockFallsThenComesBackAtARandomColumnWithARandomSticker()
    {
        Game.Start();
        // The player steps to x = 1. A gap of exactly 1 is no contact, so the block at x = 0 falls
        // past.
        Game.Command("right");
        Game.Command("wait 1");
        var block = Block();
        Assert.Equal(0f, block.transform.position.x);
        Assert.Equal(-2.1f, block.transform.position.y, 2);
        Game.Command("wait 1");
        Assert.InRange(block.transform.position.y, 2.7f, 3.3f);
        AssertDrawnSticker(block);
    }

    [Fact]
    public void CaughtBlockIsReplacedByAFallingCloneAtTheStartHeight()
    {
        Game.Start();
        var caught = Block();
        // This plays 42 frames with the player still at the origin, under the block.
        Game.Command("wait 0.84");
        var clone = Block();
        Assert.NotSame(caught, clone);
        Assert.Equal(5f, clone.transform.position.y);
        Game.Command("wait 0.2");
        // Ten frames later the clone is one unit lower.
        Assert.Equal(4f, clone.transform.position.y, 3);
        AssertDrawnSticker(clone);
    }

    [Fact]
    public void PlayerStepsOneTileOnTheStrongerAxis()
    {
        Game.Start();
        // Press returns the Horizontal value seen while the key is held, 1 here. After the release
        // it reads 0 again.
        Assert.Equal(1, Press(1, 0));
        Assert.Equal(new Vector3(1, 0, 0), Player().transform.position);
        Assert.Equal(0, Anim("Horizontal"));
        // With -1 against 0.5 the horizontal axis is stronger, so the player steps back to x = 0.
        // With 0.5 against -1, vertical wins and the player steps down.
        Assert.Equal(-1, Press(-1, 0.5f));
        Assert.Equal(new Vector3(0, 0, 0), Player().transform.position);
        Press(0.5f, -1);
        Assert.Equal(new Vector3(0, -1, 0), Player().transform.position);
    }

    [Fact]
    public void AHeldKeyStepsAtMostOnceEveryFifthOfASecond()
    {
        Game.Start();
        Player().walkSpeed = 10;
        // The axis stays held for 25 frames. Ending at x = 3 means three steps in 0.5 s, however
        // large walkSpeed is.
        Engine.SetAxis("Horizontal", 1);
        Game.Command("wait 0.5");
        Engine.SetAxis("Horizontal", 0);
        Game.Command("wait 0.4");
        Assert.Equal(3f, Player().transform.position.x);
    }

    [Theory]
    [InlineData("Food", 3f, "hasCollected")]
    [InlineData("Play", 3f, "hasCollected")]
    [InlineData("Chill", 3f, "hasCollected")]
    [InlineData("Activity", 3f, "hasCollected")]
    [InlineData("Miseroo", 2f, "hasMiseroo")]
    public void ACatchActsByTheBlocksTag(string tag, float health, string flag)
    {
        Game.Start();
        Catch(tag);
        var p = Player();
        foreach(var (name, text) in new[] { ("Food", p.FoodText), ("Play", p.PlayText), ("Chill", p.ChillText), ("Activity", p.ActivityText) }){
            // Only the counter named by the tag reads "1". A Miseroo block raises none of them.
            Assert.Equal(name == tag ? "1" : "0", text.text);
        }
        // Health starts at 3, and only a Miseroo takes it to 2.
        Assert.Equal(health, p.healthSlider.value);
        Assert.Equal(true, Anim(flag));
        // The flag must still be set 1.9 s later and must be cleared by 2.1 s.
        Game.Command("wait 1.9");
        Assert.Equal(true, Anim(flag));
        Game.Command("wait 0.2");
        Assert.Equal(false, Anim(flag));
    }

    [Fact]
    public void FoodHealsAfterAMiserooThreeMiserooHitsEndTheGameAndRetryStartsAfresh()
    {
        Game.Start();
        Catch("Miseroo");
        Catch("Food");
        // Health goes from 3 to 2 on the Miseroo, and the Food catch brings it back to 3. Three
        // more Miseroo catches then reach the game-over screen.
        Assert.Equal(3f, Player().healthSlider.value);
        Catch("Miseroo");
        Catch("Miseroo");
        Catch("Miseroo");
        Assert.StartsWith("GAME OVER", Game.Screen());
        // Retry finds the game-over scene's button. Afterwards the counters and health start over,
        // and a Miseroo still costs one point.
        Game.Command("retry");
        Assert.Equal("0", Player().FoodText.text);
        Assert.Equal(3f, Player().healthSlider.value);
        Catch("Miseroo");
        Assert.Equal(2f, Player().healthSlider.value);
    }
}
