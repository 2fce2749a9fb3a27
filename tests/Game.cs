using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: tests run one at a time, each from a fresh engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's scenes on the stand-in engine, as the start command does.
/// </summary>
public abstract class Game
{
    private readonly StringWriter output = new StringWriter();

    protected Game()
    {
        Engine.Reset();
        Scenes.Register();
        Console.SetOut(output);
    }

    protected static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    protected static CharacterController2D Controller => Player.GetComponent<CharacterController2D>();
    protected static Rigidbody2D Body => Player.GetComponent<Rigidbody2D>();
    protected static int Scene => SceneManager.GetActiveScene().buildIndex;

    protected static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Step();
    }

    protected static void Load(int scene)
    {
        SceneManager.LoadScene(scene);
        Frames(1);
    }

    // Through the main menu, so a GameManager runs the level; waits until the player stands.
    protected static void StartLevel(int level)
    {
        Load(0);
        Load(level);
        Frames(3);
    }

    protected static void Hold(float axis, int frames)
    {
        Input.SetAxis("Horizontal", axis);
        Frames(frames);
        Input.SetAxis("Horizontal", 0f);
    }

    protected static void Press(KeyCode key, int frames = 2)
    {
        Input.PressKey(key);
        Frames(frames);
    }

    protected static void Click(int frames = 2)
    {
        Input.PressMouseButton(0);
        Frames(frames);
    }

    protected static GameObject Find(string name)
    {
        return UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).FirstOrDefault(t => t.name == name)?.gameObject;
    }

    protected static GameObject Child(string name) => Player.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    protected static T Field<T>(object target, string name) => (T)Scenes.FieldOf(target, name).GetValue(target);

    protected int Printed(string text) => Regex.Matches(output.ToString(), Regex.Escape(text)).Count;
}
