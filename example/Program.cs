/*
 * The start program: it plays Unity's part for the game's scripts. It builds each scene when it
 * loads, loads the title, then takes one command a line from standard input (see the README) and
 * runs frames at the fixed step. What the player sees and hears goes to standard output.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        Run(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save"), Console.In);
        return 0;
    }

    /// <summary>Sets the engine up with the save folder, loads the title and runs the commands.</summary>
    public static void Run(string save_folder, TextReader commands)
    {
        Start(save_folder);
        string line;
        while (!Runner.Quitting && (line = commands.ReadLine()) != null && Command(line))
        {
        }
    }

    /// <summary>Sets the engine up with the save folder and the scene builders, and loads the title.</summary>
    public static void Start(string save_folder, int? seed = null)
    {
        Runner.Reset(save_folder, AppContext.BaseDirectory, seed);
        Runner.Scenes["title"] = BuildTitle;
        Runner.Scenes["play"] = () => new GameObject("PlayGUI").AddComponent<PlayGUI>();
        Runner.Scenes["result"] = () =>
        {
            Touchable("ImageChara");
            return new GameObject("ResultGUI").AddComponent<ResultGUI>();
        };
        Runner.Scenes["collect"] = () => new GameObject("CollectGUI").AddComponent<CollectGUI>();
        Resources.Load<GameObject>("Prefab/Player").tag = "Player";
        Resources.Load<GameObject>("Prefab/Charactor").tag = "Player";
        Runner.Load("title");
    }

    /// <summary>Runs one command line; false for quit.</summary>
    public static bool Command(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        if (words[0] == "quit")
        {
            return false;
        }
        try
        {
            Execute(words);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("? " + line);
        }
        return true;
    }

    private static MonoBehaviour BuildTitle()
    {
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<DataBaseManager>();
        managers.AddComponent<CommonManager>();
        managers.AddComponent<SoundManager>();
        managers.AddComponent<TextManager>();
        managers.AddComponent<FadeManager>();
        managers.AddComponent<PrefabPoolManager>();
        managers.AddComponent<RankingManager>();
        managers.AddComponent<AdfuriManager>();
        managers.AddComponent<AdmobManager>();
        Touchable("ImageChara1");
        Touchable("ImageChara2");
        return new GameObject("TitleGUI").AddComponent<TitleGUI>();
    }

    /// <summary>A scene object that a finger can touch: tagged Player, with a Collider2D.</summary>
    private static void Touchable(string name)
    {
        GameObject obj = new GameObject(name);
        obj.tag = "Player";
        obj.AddComponent<Collider2D>();
    }

    private static readonly string[] directions = { "up", "down", "left", "right" };

    private static void Execute(string[] words)
    {
        switch (words[0])
        {
            case "click":
                MethodInfo method = Runner.Gui.GetType().GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance);
                if (method == null)
                {
                    throw new ArgumentException(words[1]);
                }
                object[] value = method.GetParameters().Length == 0 ? null : new object[] { int.Parse(words[2]) };
                try
                {
                    method.Invoke(Runner.Gui, value);
                }
                catch (TargetInvocationException e)
                {
                    // As in Unity, an exception in a button's handler is logged and the game goes on.
                    Debug.LogError(e.InnerException);
                }
                Runner.Frame();
                break;
            case "touch":
            case "flick":
                GameObject target = Runner.Active(words[1]);
                if (target == null)
                {
                    Console.WriteLine("no active " + words[1]);
                    break;
                }
                int way = words[0] == "flick" ? Array.IndexOf(directions, words[2]) : -1;
                if (words[0] == "flick" && way < 0)
                {
                    throw new ArgumentException(words[2]);
                }
                float[] dx = { 0, 0, -100, 100 };
                float[] dy = { 100, -100, 0, 0 };
                Runner.Touch(target, way < 0 ? 0 : dx[way], way < 0 ? 0 : dy[way]);
                break;
            case "key":
                Runner.Key(Enum.Parse<KeyCode>(words[1]));
                break;
            case "type":
                // As the scripts find it: a field not made yet is made now, as GameObject.Find does.
                GameObject field = GameObject.Find(words[1]);
                if (field == null)
                {
                    Console.WriteLine("no active " + words[1]);
                    break;
                }
                field.GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "wait":
                Runner.Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "look":
                Runner.Look(Console.Out);
                break;
            default:
                throw new ArgumentException(words[0]);
        }
    }
}
