// The host's part: builds the two scenes in code, runs frames and takes keys as typed commands.
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game from standard input. Each recognised command sets input axes and plays whole
/// engine frames, and then Screen prints one line of the scene's state.
/// </summary>
public static class Game
{
    /// <summary>
    /// Seconds per engine frame, so one simulated second is 50 frames. Every wait is rounded to
    /// whole frames of this length.
    /// </summary>
    public const float FrameLength = 0.02f;

    public static void Main()
    {
        Start();
        string line;
        // The loop stops at the end of input, when ReadLine returns null. The screen is printed
        // only for lines that Command accepted.
        while((line = System.Console.ReadLine()) != null){
            if(Command(line)){
                System.Console.WriteLine(Screen());
            }
        }
    }

    public static void Start()
    {
        // Registering again replaces the builders, and LoadScene clears every object first, so
        // Start can be called again to begin afresh. Time.time is not reset, though.
        Engine.RegisterScene("SampleScene", SampleScene);
        // The game-over scene holds only a SceneLoader_retry, which the retry command looks for.
        Engine.RegisterScene("GameOver", () => new GameObject().AddComponent<SceneLoader_retry>());
        Engine.LoadScene("SampleScene");
    }

    static void SampleScene()
    {
        // The engine visits objects in the order they were created, so each frame reaches these in
        // the order they are made here.
        var manager = new GameObject().AddComponent<LevelManager>();
        var tile = new GameObject().AddComponent<SpriteRenderer>();
        // Only this sprite gets a size, 1 by 1. The sticker sprites below keep zero bounds.
        tile.sprite = new Sprite { bounds = new Bounds { size = new Vector3(1, 1, 0) } };

        var player = new GameObject { tag = "Player" };
        // Player and block each carry a Collider, so the engine reports their meeting when both
        // coordinate gaps are under 1.
        player.AddComponent<Collider>();
        player.AddComponent<Animator>();
        var controller = player.AddComponent<PlayerController>();
        controller.levelManager = manager.gameObject;
        controller.managerScript = manager;
        controller.tile = tile.gameObject;
        controller.healthSlider = new GameObject().AddComponent<Slider>();
        // This is set after AddComponent, so it reads maxHealth as the new controller holds it.
        controller.healthSlider.value = controller.maxHealth;
        controller.FoodText = ScoreText();
        controller.PlayText = ScoreText();
        controller.ChillText = ScoreText();
        controller.ActivityText = ScoreText();

        // Each sticker gets its own Sprite instance, so a sprite reference tells which sticker,
        // and so which tag, it came from. Stickers have no Collider and take no contacts.
        var stickers = new[] { "Food", "Play", "Chill", "Activity", "Miseroo" }.Select(tag =>
        {
            var sticker = new GameObject { tag = tag }.AddComponent<SpriteRenderer>();
            sticker.sprite = new Sprite();
            return sticker;
        }).ToArray();

        var block = new GameObject();
        // The block starts five units above the player, who begins at the origin.
        block.transform.position = new Vector3(0, 5, 0);
        block.AddComponent<SpriteRenderer>();
        block.AddComponent<Collider>();
        var falling = block.AddComponent<BlockBehaviour>();
        falling.block = block;
        falling.tile = tile.gameObject;
        falling.stickers = stickers;
        falling.levelManager = manager.gameObject;
        falling.managerScript = manager;
        falling.playerScript = controller;
        falling.fallSpeed = 0.5f;
    }

    static Text ScoreText()
    {
        var text = new GameObject().AddComponent<Text>();
        text.text = "0";
        return text;
    }

    // Plays one typed command; false for a blank or unknown line, which plays no frame.
    public static bool Command(string line)
    {
        // Empty entries are dropped, so extra spaces are ignored. A blank line gives a null first
        // word, which matches no case and returns false.
        var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        switch(words.FirstOrDefault()){
            case "left": return Press("Horizontal", -1);
            case "right": return Press("Horizontal", 1);
            case "up": return Press("Vertical", 1);
            case "down": return Press("Vertical", -1);
            case "wait":
                // The invariant culture keeps "0.5" readable whatever the locale. A missing number
                // gives null, so TryParse fails and no frame runs.
                if(!float.TryParse(words.ElementAtOrDefault(1), CultureInfo.InvariantCulture, out var seconds)){
                    return false;
                }
                Play(seconds);
                return true;
            case "retry":
                // FindObjectsOfType returns an array, so the loop works on a snapshot even if the
                // scene changes. Two frames are played after each button. With no button, as in
                // the sample scene, nothing is played, but the line still returns true and prints
                // the screen.
                foreach(var button in Object.FindObjectsOfType<SceneLoader_retry>()){
                    button.LoadScene();
                    Play(2 * FrameLength);
                }
                return true;
        }
        return false;
    }

    static bool Press(string axis, float value)
    {
        Engine.SetAxis(axis, value);
        // The axis is held for exactly one frame and then released for 0.4 s (20 frames), so each
        // key takes 21 frames.
        Play(FrameLength);
        Engine.SetAxis(axis, 0);
        Play(0.4f);
        return true;
    }

    static void Play(float seconds)
    {
        // The count is rounded, so "wait 1" gives 50 frames, while a negative duration or one
        // under half a frame gives none.
        for(int i = 0; i < System.Math.Round(seconds / FrameLength); i++){
            Engine.Frame(FrameLength);
        }
    }

    public static string Screen()
    {
        // Only the sample scene has a PlayerController, so null means another scene, such as game
        // over, is loaded.
        var player = Object.FindObjectsOfType<PlayerController>().FirstOrDefault();
        if(player == null){
            return "GAME OVER: type retry to start again";
        }
        // String concatenation uses Vector3.ToString, so positions print with two decimals
        // whatever the locale.
        var blocks = Object.FindObjectsOfType<BlockBehaviour>().Select(b => b.transform.position + " " + b.tag);
        // Animator values sit in a SortedDictionary, so parameters print in name order.
        var anim = player.GetComponent<Animator>().values.Select(v => v.Key + " " + v.Value);
        return $"player {player.transform.position} health {player.healthSlider.value} | food {player.FoodText.text} play {player.PlayText.text} chill {player.ChillText.text} activity {player.ActivityText.text} | {string.Join(" ", anim)} | blocks {string.Join(", ", blocks)}";
    }
}
