using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine's part only: registers the build's scenes, loads the first, then runs frames on
// typed commands and prints the game's state after each.
Scenes.Register();
SceneManager.LoadScene(0);
Engine.Step();
Console.WriteLine(Status());

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    int n = words.Length > 1 && int.TryParse(words[1], out int count) ? count : 1;

    switch (words[0])
    {
        case "right":
        case "left":
            Input.SetAxis("Horizontal", words[0] == "right" ? 1f : -1f);
            Frames(n);
            Input.SetAxis("Horizontal", 0f);
            break;
        case "wait": Frames(n); break;
        case "jump": Input.PressKey(KeyCode.Space); Frames(2); break;
        case "dash": Input.PressKey(KeyCode.F); Frames(2); break;
        case "pause": Input.PressKey(KeyCode.Escape); Frames(1); break;
        case "attack": Input.PressMouseButton(0); Frames(2); break;
        default:
            if (!Button(words[0]))
            {
                Console.WriteLine($"unknown command: {words[0]}");
                continue;
            }
            Frames(1);
            break;
    }
    Console.WriteLine(Status());
}

static void Frames(int n)
{
    for (int i = 0; i < n; i++) Engine.Step();
}

// A button calls its public method on the scene's game scripts, as a UI button's OnClick would.
static bool Button(string method)
{
    bool found = false;
    foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
    {
        MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
        if (m == null || m.DeclaringType.Assembly == typeof(MonoBehaviour).Assembly) continue;
        m.Invoke(script, null);
        found = true;
    }
    return found;
}

static string Status()
{
    Scene scene = SceneManager.GetActiveScene();
    string s = $"frame {Time.frameCount} | scene {scene.buildIndex} {scene.name}";
    GameObject player = GameObject.FindGameObjectWithTag("Player");
    if (player != null)
    {
        var controller = player.GetComponent<CharacterController2D>();
        s += $" | pos {player.transform.position} vel {player.GetComponent<Rigidbody2D>().linearVelocity} grounded {controller.IsGrounded}";
    }
    GameManager gm = GameManager.I;
    if (gm != null)
        s += $" | lives {gm.Lives} | crystals {gm.Crystals}/{gm.CrystalsGoal} | portal {(gm.PortalOpen ? "open" : "closed")}";
    s += $" | paused {PauseMenuManager.IsPaused}";
    HUDController hud = UnityEngine.Object.FindFirstObjectByType<HUDController>();
    if (hud != null)
    {
        int hearts = hud.GetComponentsInChildren<Transform>(false).Count(t => t.name.StartsWith("Heart"));
        s += $" | HUD hearts {hearts} '{string.Join("' '", hud.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text))}'";
    }
    return s;
}
