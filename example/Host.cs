// The start: plays Unity's part on the stand-ins in stubs/. It builds each scene's objects as the scripts
// expect them, runs frames of 1/30 s and passes on the player's clicks and drags, one command a line.
using System;
using System.Linq;
using System.Reflection;
using FENTEDOR.Game.DDL;
using FENTEDOR.Game.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FENTEDOR.Game.Example
{
    public static class Host
    {
        private const float FrameTime = 1f / 30f;

        /// <summary>
        /// Reads until the end of input, one command a line. Start has already run one frame, so
        /// the main menu's scripts are awake before the first command.
        /// </summary>
        public static void Main()
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Command(line);
            }
        }

        public static void Start()
        {
            Engine.RegisterScene(Constant.SCENEINDEX_MAINMENU, BuildMainMenu);
            Engine.RegisterScene(Constant.SCENEINDEX_MAP, BuildMap);
            Engine.RegisterScene(Constant.SCENEINDEX_GAME, BuildGame);
            SceneManager.LoadScene(Constant.SCENEINDEX_MAINMENU);
            // This first frame gives the new scene's scripts their Awake and Start before any
            // command arrives.
            Engine.Step(FrameTime);
        }

        public static void Command(string line)
        {
            // Runs of spaces give no empty words, so a blank line yields no words and the null
            // case ignores it.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "click":
                    Click(words);
                    break;
                case "drag":
                    Drag(words);
                    break;
                // The frame count is seconds / (1/30), rounded: "wait 1" runs 30 frames and "wait
                // 0.01" runs none. A missing or unreadable number falls through to default.
                case "wait" when words.Length == 2 && float.TryParse(words[1], out float seconds):
                    for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
                    {
                        Engine.Step(FrameTime);
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("unknown command or bad argument: " + line);
                    break;
            }
        }

        /// <summary>
        /// What a button's OnClick does: calls the method on the scene's component of that type, then a frame passes.
        /// </summary>
        private static void Click(string[] words)
        {
            // The format is "click Type.Method [int]". Components on inactive objects are searched
            // too, so a button on a hidden panel still answers.
            string[] target = words.Length > 1 ? words[1].Split('.') : new string[0];
            Component component = target.Length == 2 ? Engine.SceneComponents(true).FirstOrDefault(c => c.GetType().Name == target[0]) : null;
            // target[1] is read only after a component was found, and finding one needs exactly
            // two parts.
            MethodInfo method = component?.GetType().GetMethod(target[1], BindingFlags.Public | BindingFlags.Instance);
            object[] args = words.Length == 3 && int.TryParse(words[2], out int n) ? new object[] { n } : new object[0];
            // Only an int argument is parsed. A method that takes one must be given one, a method
            // that takes none must be given none, and a fourth word is refused.
            if (method == null || method.GetParameters().Length != args.Length || words.Length > 3)
            {
                Console.WriteLine("no such button: " + string.Join(" ", words.Skip(1)));
                return;
            }
            // GameWinPanel.Next is the only button whose interactable state is checked; every
            // other call goes through regardless.
            if (component is GameWinPanel win && method.Name == "Next" && !win.btnNextLevel.interactable)
            {
                Console.WriteLine("the button is disabled");
                return;
            }
            try
            {
                // DoNotWrapExceptions lets the script's own message through instead of a
                // TargetInvocationException's.
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Console.WriteLine("bad argument: " + e.Message);
            }
            // A frame passes even when the call failed.
            Engine.Step(FrameTime);
        }

        /// <summary>
        /// Presses on the first cell's fruit, moves over each next cell a frame apart and releases on the last.
        /// </summary>
        private static void Drag(string[] words)
        {
            // Each cell is a "column,row" pair. A malformed one becomes (-1,-1) and must then pass
            // the fruit check like any other.
            Vector2[] cells = words.Skip(1).Select(w => w.Split(',')).Select(p => p.Length == 2 && int.TryParse(p[0], out int c) && int.TryParse(p[1], out int r)
                ? new Vector2(c, r) : new Vector2(-1, -1)).ToArray();
            if (cells.Length == 0 || cells.Any(cell => FruitAt(cell) == null))
            {
                Console.WriteLine("no fruit at every cell of: " + string.Join(" ", words.Skip(1)));
                return;
            }
            // This runs cells.Length + 1 frames: a press on the first cell, a hold over each cell,
            // then a release. For 3 cells: press at 0, hold at 1 and 2, and release, still over 2,
            // in a fourth frame.
            for (int i = 0; i <= cells.Length; i++)
            {
                // A fruit can leave its cell mid-drag when an earlier link's fruits fall; the pointer then stays put.
                Dot dot = FruitAt(cells[Math.Min(i, cells.Length - 1)]);
                // The pointer goes to the fruit's screen point, so that LinkController's
                // ScreenToWorldPoint lands on the fruit's collider.
                Vector3 point = dot == null ? Input.mousePosition : Camera.main.WorldToScreenPoint(dot.transform.position);
                Input.SetPointer(point, i == 0, i < cells.Length, i == cells.Length);
                Engine.Step(FrameTime);
            }
        }

        private static Dot FruitAt(Vector2 cell)
        {
            // Fruits already marked destroyed are skipped. Both coordinates must equal the cell's
            // exactly.
            return GlobalValues.FruitMap.Select(o => o.GetComponent<Dot>())
                .FirstOrDefault(d => !d.isDestroy && d.positionMap.x == cell.x && d.positionMap.y == cell.y);
        }

        private static void Show()
        {
            // Inactive panels and texts, and everything under them, are left out.
            foreach (Component c in Engine.SceneComponents(false).Where(c => c is Panel || c is Text))
            {
                Console.WriteLine(c is Text text ? c.gameObject.name + ": " + text.text : "panel: " + c.gameObject.name);
            }
            if (Engine.SceneComponents(false).OfType<DotSpawn>().Any())
            {
                // 行 6 在上；* 为带能量的水果
                for (int r = 6; r >= 0; r--)
                {
                    Console.WriteLine(r + " |" + string.Concat(Enumerable.Range(0, 7).Select(c => FruitAt(new Vector2(c, r)))
                        .Select(d => d == null ? " . " : " " + d.type + (d.GetComponentInChildren<Animator>() != null ? "*" : " "))));
                }
            }
        }

        private static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            // New objects start at the scene root. SetParent with false keeps their local
            // position, zero, under the parent.
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.SetActive(active);
            return go;
        }

        private static T Add<T>(string name, Transform parent = null) where T : Component, new()
        {
            return Make(name, parent).AddComponent<T>();
        }

        /// <summary>
        /// A hidden panel whose first child, Content, is the part that scales.
        /// </summary>
        private static T AddPanel<T>(string name, Transform parent) where T : Panel, new()
        {
            // Content must be made first so that GetChild(0) finds it; the panel is hidden only
            // afterwards.
            T panel = Add<T>(name, parent);
            Make("Content", panel.transform);
            panel.gameObject.SetActive(false);
            return panel;
        }

        private static void AddCommon()
        {
            // Each clip is named after its Constant so that GetAudioClip finds it. A name left out
            // here makes that lookup give null.
            Add<AudioResource>("AudioResource").clips = new[] { Constant.AUDIO_BUTTON, Constant.AUDIO_WIN, Constant.AUDIO_CLEAR1, Constant.AUDIO_CLEAR2, Constant.AUDIO_CLEAR3 }
                .Select(n => new AudioClip(n)).ToArray();
            Add<GameManager>("GameManager");
        }

        private static void BuildMainMenu()
        {
            Add<Camera>("Main Camera");
            AddCommon();
            Add<GameAnalytics>("GameAnalytics");
            MainMenuPanel menu = Add<MainMenuPanel>("MainMenuPanel");
            menu.soundOn = Make("SoundOn", menu.transform);
            menu.soundOff = Make("SoundOff", menu.transform);
        }

        private static void BuildMap()
        {
            AddCommon();
            MapUI mapUI = Add<MapUI>("MapUI");
            mapUI.starCountText = Add<Text>("StarCount", mapUI.transform);
            MapGroups groups = Add<MapGroups>("MapGroups");
            groups.gameObject.AddComponent<ScrollSnap>();
            // Five groups of twenty give Level1 to Level100. Group g+1 opens at g*50 stars, so
            // Group1 opens at 0 and Group5 at 200.
            for (int g = 0; g < 5; g++)
            {
                LevelsGroup group = Add<LevelsGroup>("Group" + (g + 1), groups.transform);
                group.openStarCount = g * 50;
                group.lockPanel = Make("LockPanel", group.transform);
                group.lockTips = Add<Text>("LockTips", group.lockPanel.transform);
                for (int l = 1; l <= 20; l++)
                {
                    LevelInfo info = Add<LevelInfo>("Level" + (g * 20 + l), group.transform);
                    info.stars = new[] { Make("Star1", info.transform), Make("Star2", info.transform), Make("Star3", info.transform) };
                    info.lockObj = Make("Lock", info.transform);
                }
            }
        }

        private static void BuildGame()
        {
            // With the camera at z = -10, a fruit at world (1, 2, 0) maps to screen (488, 896,
            // 10), at 128 pixels a unit.
            Add<Camera>("Main Camera").transform.position = new Vector3(0f, 0f, -10f);
            AddCommon();
            Add<AdmobHandler>("AdmobHandler");
            Add<LinkController>("LinkController");

            GameObject board = Make("Board");
            GameObject floor = Make("Floor", board.transform);
            // At board scale 1 the floor's top is at -2.45, so a resting 0.7 fruit has its centre
            // at -2.1.
            floor.transform.localPosition = new Vector3(0f, -2.8f, 0f);
            floor.AddComponent<BoxCollider2D>().size = new Vector2(7f, 0.7f);

            // 预制体：不在场景里，复制后才运行
            GameObject dotPrefab = Engine.Prefab(Make("Dot"));
            Dot dot = dotPrefab.AddComponent<Dot>();
            dotPrefab.AddComponent<Rigidbody2D>();
            dotPrefab.AddComponent<BoxCollider2D>().size = new Vector2(0.7f, 0.7f);
            Add<SpriteRenderer>("Element", dotPrefab.transform);
            Make("Selected", dotPrefab.transform, false).AddComponent<SpriteRenderer>();
            dot.bombFx = Enumerable.Range(1, 8).Select(i => Engine.Prefab(Make("Bomb" + i))).ToArray();
            dot.FruitPowerEffect = Enumerable.Range(1, 6).Select(i =>
            {
                GameObject effect = Engine.Prefab(Make("Power" + i));
                effect.AddComponent<Animator>().enabled = false;
                return effect;
            }).ToArray();
            dot.scoreText = Engine.Prefab(Make("ScoreText"));
            dot.scoreText.AddComponent<Text>();

            DotSpawn spawn = Add<DotSpawn>("DotSpawn");
            spawn.dot = dotPrefab;
            spawn.screenscale = board;
            // There are eight colours: i = 1 gives (0.125, 0.875, 1) and i = 8 gives (1, 0, 0).
            spawn.dotColors = Enumerable.Range(1, 8).Select(i => new Color(i / 8f, 1f - i / 8f, i % 2)).ToArray();

            GameUI ui = Add<GameUI>("Canvas");
            ui.scoreText = Add<Text>("Score", ui.transform);
            ui.targetText = Add<Text>("Target", ui.transform);
            ui.timeText = Add<Text>("Time", ui.transform);
            ui.pausePanel = AddPanel<PausePanel>("PausePanel", ui.transform);
            // GetChild(0) is the Content made by AddPanel.
            ui.pausePanel.soundOnObj = Make("SoundOn", ui.pausePanel.transform.GetChild(0));
            ui.pausePanel.soundOffObj = Make("SoundOff", ui.pausePanel.transform.GetChild(0));
            ui.guidePanel = AddPanel<GuidePanel>("GuidePanel", ui.transform);
            GameWinPanel win = ui.winPanel = AddPanel<GameWinPanel>("WinPanel", ui.transform);
            Transform content = win.transform.GetChild(0);
            win.targetScore = Add<Text>("WinTarget", content);
            win.currentScore = Add<Text>("WinScore", content);
            win.btnNextLevel = Add<Button>("Next", content);
            win.stars = new[] { Make("Star1", content, false), Make("Star2", content, false), Make("Star3", content, false) };
            ui.revivePanel = AddPanel<RevivePanel>("RevivePanel", ui.transform);
            ui.overPanel = AddPanel<Panel>("OverPanel", ui.transform);
        }
    }
}
