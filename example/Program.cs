// The start: does Unity's part for the game scene. It builds the scene as the Unity scene holds it, then runs
// frames, turning console keys into Input, until another scene is loaded.
// Usage: dotnet run --project example -- NAME [URL]   (URL defaults to http://localhost:4567)
using System;
using System.Threading;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public static class Program
{
    static void Main(string[] args)
    {
        BuildScene(args[0], args.Length > 1 ? args[1] : "http://localhost:4567");
        float lastArrowKey = 0f;
        while (SceneManager.loadedScene == null)
        {
            while (Console.KeyAvailable)
            {
                ConsoleKey key = Console.ReadKey(true).Key;
                if (key == ConsoleKey.Spacebar) Input.keysDown.Add(KeyCode.Space);
                if (key == ConsoleKey.Escape) Input.keysDown.Add(KeyCode.Escape);
                if (key >= ConsoleKey.LeftArrow && key <= ConsoleKey.DownArrow)
                {
                    Input.axes["Horizontal"] = key == ConsoleKey.LeftArrow ? -1 : key == ConsoleKey.RightArrow ? 1 : 0;
                    Input.axes["Vertical"] = key == ConsoleKey.DownArrow ? -1 : key == ConsoleKey.UpArrow ? 1 : 0;
                    lastArrowKey = Time.time;
                }
            }
            // A console has no key-up: an arrow counts as held while its presses repeat.
            if (Time.time - lastArrowKey > 0.6f) Input.axes.Clear();
            SceneManager.Step(1f / 60);
            Thread.Sleep(16);
        }
    }

    /// <summary>The game scene, as the Unity scene holds it; url empty: no connection.</summary>
    public static MyNetworkManager BuildScene(string username, string url)
    {
        SceneManager.Reset();
        // Prefabs are kept under an inactive object, so they do not run; their clones do.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        GameObject arrow = Prefab("Arrow", prefabs);
        arrow.AddComponent<Arrow>();

        GameObject network = new GameObject("Network");
        network.AddComponent<SocketIOComponent>().url = url;
        MyNetworkManager manager = network.AddComponent<MyNetworkManager>();
        network.AddComponent<AdManager>();
        manager.PlayerPrefabs = new[] { Player("Archer", 0, prefabs, arrow), Player("Tiger", 6, prefabs, arrow) };
        manager.PlayerTextures = Textures("Archer");
        manager.PlayerTexturesTiger = Textures("Tiger");
        GameObject bot = Prefab("BotTarget", prefabs);
        bot.AddComponent<BotManager>();
        bot.AddComponent<CapsuleCollider>();
        manager.BotTargetPrefabs = new[] { bot };

        GameObject scores = new GameObject("ScoreManager");
        manager.scoreManager = scores.AddComponent<ScoreManager>();
        manager.scoreManager.leadersboard = scores.AddComponent<Text>();
        manager.scoreManager.leadersboardScore = scores.AddComponent<Text>();
        manager.scoreManager.myScoreAndRank = scores.AddComponent<Text>();
        GameObject bonus = new GameObject("Bonus");
        manager.BonusContoller = bonus.AddComponent<BonusContoller>();
        manager.BonusContoller.bonusText = bonus.AddComponent<Text>();
        manager.BonusContoller.privilegeTexts = new[] { bonus.AddComponent<Text>(), bonus.AddComponent<Text>(), bonus.AddComponent<Text>(), bonus.AddComponent<Text>() };

        manager.MiniMap = new GameObject("MiniMap");
        MapCanvasController map = manager.MiniMap.AddComponent<MapCanvasController>();
        map.enabled = false;
        map.mapCamera = new GameObject("MapCamera").transform;
        map.mapCamera.position = new Vector3(0, 30, 0);

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        camera.AddComponent<PinchZoom>();

        GameObject input = new GameObject("Username");
        input.AddComponent<Text>().text = username;
        input.AddComponent<Username>();
        return manager;
    }

    static GameObject Prefab(string name, Transform prefabs)
    {
        GameObject prefab = new GameObject(name);
        prefab.transform.parent = prefabs;
        return prefab;
    }

    /// <summary>A player model whose textured renderer is on child rendererChild, with its map marker after it.</summary>
    static GameObject Player(string name, int rendererChild, Transform prefabs, GameObject arrow)
    {
        GameObject player = Prefab(name, prefabs);
        for (int i = 0; i <= rendererChild + 1; i++)
            new GameObject(name + " part " + i).transform.parent = player.transform;
        player.transform.GetChild(rendererChild).gameObject.AddComponent<Renderer>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        player.AddComponent<Animator>();
        player.AddComponent<ThirdPersonCharacter>();
        player.AddComponent<ThirdPersonUserControl>();
        player.AddComponent<ArrowLauncher>().ArrowPrefabs = new[] { arrow };
        player.AddComponent<Health>();
        player.AddComponent<MapMarker>().marker = player.transform.GetChild(rendererChild + 1).gameObject;
        return player;
    }

    static Texture[] Textures(string name)
    {
        string[] colors = { "blue", "green", "purple", "red" };
        return Array.ConvertAll(colors, color => new Texture { name = name + " " + color });
    }
}
