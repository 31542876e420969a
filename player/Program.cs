// The start: does the host's part that Unity's player would do. It builds the first scene, reads
// one command a line (a key name, "hold KEY SECONDS", "wait SECONDS", "show"), runs the frames and
// prints the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Player
{
    public static void Main()
    {
        var player = new Player();
        player.Start();
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            Console.Write(player.Command(line));
    }

    public void Start()
    {
        Scenes.Register();
        Engine.LoadScene(Scenes.Splash);
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public string Command(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                return "";
            case "show" when words.Length == 1:
                return Show();
            case "wait" when words.Length == 2:
                Run(Seconds(words[1]));
                return "";
            case "hold" when words.Length == 3 && Enum.IsDefined(typeof(KeyCode), words[1]):
                Press(words[1], Seconds(words[2]));
                return "";
            case string key when words.Length == 1 && Enum.IsDefined(typeof(KeyCode), key):
                Press(key, Engine.Step);
                return "";
        }
        return "unknown key or command: " + line + "\n";
    }

    /// <summary>Holds the key down while frames run for that long, then releases it for one frame.</summary>
    static void Press(string name, float seconds)
    {
        var key = (KeyCode)Enum.Parse(typeof(KeyCode), name);
        Engine.SetKey(key, true);
        Run(seconds);
        Engine.SetKey(key, false);
        Run(Engine.Step);
    }

    static float Seconds(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static void Run(float seconds)
    {
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Engine.Step)) && !Engine.quitRequested; i++)
            Engine.Frame();
    }

    /// <summary>The scene's name, then each active text, image, animator, playing sound, camera and moving body, by object path.</summary>
    public static string Show()
    {
        var screen = new StringBuilder("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
        foreach (var root in Engine.Roots) Describe(root.transform, root.name, screen);
        return screen.ToString();
    }

    static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    static void Describe(Transform t, string path, StringBuilder screen)
    {
        if (!t.gameObject.activeInHierarchy) return;
        foreach (var c in t.GetComponents<Component>())
        {
            if (c is Text text && text.enabled)
                screen.Append(path + ": \"" + text.text + "\"" + (text.color.Equals(Color.white) ? "" : " " + text.color) + "\n");
            else if (c is Image image && image.enabled)
                screen.Append(path + ": image " + (image.sprite == null ? "none" : image.sprite.name) + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + "\n");
            else if (c is Animator animator && animator.enabled && (animator.bools.Any(b => b.Value) || animator.lastTrigger != null))
                screen.Append(path + ": animator" + string.Concat(animator.bools.Where(b => b.Value).Select(b => " " + b.Key)) + (animator.lastTrigger == null ? "" : " trigger " + animator.lastTrigger) + "\n");
            else if (c is AudioSource source && source.isPlaying)
                screen.Append(path + ": sound " + source.clip.name + " volume " + source.volume.ToString("0.###", CultureInfo.InvariantCulture) + (source.mute ? " muted" : "") + "\n");
            else if (c is Camera camera && camera.enabled || c is Rigidbody body && !body.isKinematic)
                screen.Append(path + ": " + (c is Camera ? "camera" : "body") + " at " + Number(c.transform.position.x) + ", " + Number(c.transform.position.y) + "\n");
        }
        // Siblings of the same name (clones) are told apart by their index.
        foreach (Transform child in t)
            Describe(child, path + "/" + child.gameObject.name + (t.Cast<Transform>().Count(c => c.gameObject.name == child.gameObject.name) > 1 ? "[" + child.GetSiblingIndex() + "]" : ""), screen);
    }
}
