/*
 * Xunit tests that play the game only through Host.Command, as a player would, and check the
 * results in scene components, GlobalValues and the JSON string saved in PlayerPrefs. Parallel
 * runs are turned off because all tests share the static engine state, GlobalValues, MapData's
 * cached instance and the console. Helpers set chosen fruits to known types so that links behave
 * predictably, capture console output to check printed sounds and messages, and wait for panels
 * and timers in steps of 1/30 s.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FENTEDOR.Game.DDL;
using FENTEDOR.Game.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENTEDOR.Game.Tests
{
    /// <summary>
    /// Each test starts the program on cleared PlayerPrefs and plays it through the host's commands.
    /// </summary>
    public class GameTests
    {
        public GameTests()
        {
            PlayerPrefs.DeleteAll();
            Launch();
        }

        // A new start of the program: the cached level data is gone and the main menu opens.
        private static void Launch()
        {
            typeof(MapData).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Host.Start();
        }

        private static void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Host.Command(command);
            }
        }

        /// <summary>
        /// Both streams go to the same writer so that messages sent to either one are caught. The
        /// finally block restores the real streams even if the action throws, which keeps later
        /// output visible.
        /// </summary>
        private static string Output(Action action)
        {
            TextWriter stdout = Console.Out, stderr = Console.Error;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Console.SetError(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }
            return output.ToString();
        }

        private static T Find<T>()
        {
            // Single fails the test when there is no match or more than one. SceneComponents(true)
            // also reaches components that have not been shown yet, which the star-band test
            // relies on when it finds the win panel before the level has ended.
            return Engine.SceneComponents(true).OfType<T>().Single();
        }

        private static Dot At(int c, int r)
        {
            // Single also fails the test if two live fruits share a cell.
            return GlobalValues.FruitMap.Select(o => o.GetComponent<Dot>()).Single(d => !d.isDestroy && d.positionMap.x == c && d.positionMap.y == r);
        }

        private static void PlayLevel(int level)
        {
            // With NEWPLAYER set to 1 the guide is skipped, so play starts unpaused. The 2.5 s
            // wait covers the map click, the level choice and the board filling, and it leaves
            // level 1's 61 s timer at 58.5 s.
            PlayerPrefs.SetInt(Constant.NEWPLAYER, 1);
            Run("click MainMenuPanel.PlayGame", "click MapGroups.ChooseLevelHandle " + level, "wait 2.5");
        }

        private static void SetTypes(int type, params (int c, int r)[] cells)
        {
            // Types are overwritten directly, whatever the level's fill gave, so the tests can
            // build the links they need.
            foreach ((int c, int r) in cells)
            {
                At(c, r).type = type;
            }
        }

        private static string Drag(params (int c, int r)[] cells)
        {
            // Produces a command such as "drag 0,0 0,1 0,2" and returns what it printed.
            return Output(() => Run("drag " + string.Join(" ", cells.Select(p => p.c + "," + p.r))));
        }

        // 49 fruits, one in each cell, each resting at the height of its row.
        private static void AssertFullBoard(int[] types)
        {
            // The key x*7+y gives each of the 49 cells its own number from 0 to 48, so the sorted
            // keys equal 0..48 only when every cell holds exactly one fruit. The floor's top is at
            // -2.8 + 0.35 = -2.45, so a 0.7 box in row 0 rests at -2.1 and row 6 at 2.1.
            Dot[] dots = GlobalValues.FruitMap.Select(o => o.GetComponent<Dot>()).ToArray();
            Assert.Equal(Enumerable.Range(0, 49), dots.Select(d => (int)(d.positionMap.x * 7 + d.positionMap.y)).OrderBy(i => i));
            Assert.All(dots, d => Assert.Equal(-2.1f + 0.7f * d.positionMap.y, d.transform.position.y, 2));
            Assert.All(dots, d => Assert.Contains(d.type, types));
        }

        private static LevelData Saved(int level)
        {
            // Reads the saved string rather than MapData's cache, so it checks what was actually
            // written to PlayerPrefs.
            return JsonUtility.FromJson<MapData>(PlayerPrefs.GetString(Constant.MAPDATA)).GetLevelData(level);
        }

        [Fact]
        public void MainMenuMakesLevelDataOnFirstStartAndReadsItBackLater()
        {
            MainMenuPanel menu = Find<MainMenuPanel>();
            Assert.True(menu.soundOn.activeSelf);
            Assert.False(menu.soundOff.activeSelf);
            // The first start creates and saves 100 levels with only level 1 unlocked. Levels 1, 2
            // and 100 are given 1500, 1600 and 12500 points as targets, and 61, 63 and 259 s as
            // time limits.
            LevelData[] saved = Enumerable.Range(1, 100).Select(Saved).ToArray();
            Assert.Equal(100, JsonUtility.FromJson<MapData>(PlayerPrefs.GetString(Constant.MAPDATA)).GetLevelList().Count);
            Assert.Equal(new[] { 1 }, saved.Where(l => !l.Locked).Select(l => l.Level));
            Assert.All(saved, l => Assert.Equal(0, l.Stars));
            Assert.Equal(new[] { 1500, 1600, 4600, 4600, 4700, 12500 }, new[] { 1, 2, 20, 21, 22, 100 }.Select(n => saved[n - 1].TargetScore));
            Assert.Equal(new[] { 61f, 63f, 259f }, new[] { 1, 2, 100 }.Select(n => saved[n - 1].LimitTime));

            // Level 5 is changed and saved, then the program is relaunched: the 2 stars survive,
            // so saved data is read back rather than rebuilt. Sound 0 checks that the menu icon
            // follows the saved setting.
            MapData.GetInstance().GetLevelData(5).Stars = 2;
            MapData.GetInstance().Save();
            PlayerPrefs.SetInt(Constant.SOUNDINDEX, 0);
            Launch();
            Assert.Equal(2, MapData.GetInstance().GetLevelData(5).Stars);
            Assert.True(Find<MainMenuPanel>().soundOff.activeSelf);
        }

        [Fact]
        public void SoundSwitchFlipsTheSettingTheIconsAndTheClickSound()
        {
            MainMenuPanel menu = Find<MainMenuPanel>();
            Run("click MainMenuPanel.SwitchSound");
            Assert.Equal(0, PlayerPrefs.GetInt(Constant.SOUNDINDEX, 1));
            Assert.False(menu.soundOn.activeSelf);
            Assert.True(menu.soundOff.activeSelf);
            Assert.False(AudioManager.IsON);
            // While sound is off, AudioManager.Play skips the clip, so no "sound:" line is
            // printed.
            Assert.DoesNotContain("sound:", Output(() => Run("click MainMenuPanel.PlayGame")));

            PlayLevel(1);
            Run("click GameUI.Pause", "wait 0.5");
            PausePanel pause = Find<PausePanel>();
            Assert.True(pause.soundOffObj.activeSelf);
            // The click sound is printed although sound was off, so the switch turns sound on
            // before the clip plays.
            Assert.Contains("sound: button", Output(() => Run("click PausePanel.SwitchSound")));
            Assert.Equal(1, PlayerPrefs.GetInt(Constant.SOUNDINDEX, 0));
            Assert.True(pause.soundOnObj.activeSelf);
            Assert.False(pause.soundOffObj.activeSelf);
            Assert.True(AudioManager.IsON);
        }

        [Fact]
        public void PlayOpensTheMap()
        {
            Run("click MainMenuPanel.PlayGame");
            Assert.NotNull(Find<MapGroups>());
        }

        [Fact]
        public void MapShowsLocksStarsGroupsAndSnapsToTheHighestUnlockedPage()
        {
            // Levels 1 to 45 are unlocked and levels 1 to 17 have three stars, giving 17 × 3 = 51
            // stars. With groups opening at 0, 50, 100 and more stars, 51 opens the first two
            // groups only. Level 45 is in the third group, so the snap goes to page 2 counting
            // from zero. infos[16] is level 17 and infos[45] is level 46.
            for (int level = 1; level <= 45; level++)
            {
                MapData.GetInstance().GetLevelData(level).Locked = false;
                MapData.GetInstance().GetLevelData(level).Stars = level <= 17 ? 3 : 0;
            }
            Run("click MainMenuPanel.PlayGame");
            LevelInfo[] infos = Engine.SceneComponents(true).OfType<LevelInfo>().ToArray();
            Assert.Equal(3, infos[16].stars.Count(s => s.activeSelf));
            Assert.Equal(0, infos[17].stars.Count(s => s.activeSelf));
            Assert.False(infos[44].lockObj.activeSelf);
            Assert.True(infos[45].lockObj.activeSelf);
            LevelsGroup[] groups = Engine.SceneComponents(true).OfType<LevelsGroup>().ToArray();
            Assert.Equal(new[] { false, false, true, true, true }, groups.Select(g => g.lockPanel.activeSelf));
            Assert.Equal("Collect 100 stars to unlock: 51/100", groups[2].lockTips.text);
            Assert.Equal("51", Find<MapUI>().starCountText.text);
            Assert.Equal(2, Find<ScrollSnap>().CurrentPage);
        }

        [Fact]
        public void MapWithMoreButtonsThanLevelsLogsAnErrorAndSetsNothing()
        {
            // Without level 100 there are 99 data entries for 100 buttons, and the map then leaves
            // the buttons and groups with the locks they were built with, which are active.
            MapData.GetInstance().GetLevelList().RemoveAt(99);
            Assert.Contains("level data can't match with level UI.", Output(() => Run("click MainMenuPanel.PlayGame")));
            Assert.True(Engine.SceneComponents(true).OfType<LevelInfo>().First().lockObj.activeSelf);
            Assert.True(Engine.SceneComponents(true).OfType<LevelsGroup>().First().lockPanel.activeSelf);
        }

        [Fact]
        public void ChoosingALevelStartsItAndBackGoesToTheMenu()
        {
            Run("click MainMenuPanel.PlayGame", "click MapUI.ReturnToMainMenu");
            Assert.NotNull(Find<MainMenuPanel>());
            Run("click MainMenuPanel.PlayGame", "click MapGroups.ChooseLevelHandle 3");
            Assert.Equal(3, GlobalValues.level);
            Assert.Equal("1700", Find<GameUI>().targetText.text);
        }

        [Fact]
        public void LevelStartsWithItsFruitsOnAFullBoardAndTheGuideForANewPlayer()
        {
            // The guide pauses play from Start, so level 2's 63 s still shows "63" after the wait.
            // Resuming only takes effect once the guide has hidden, about 0.5 s later, and after
            // ReStart the test expects the guide not to return.
            Run("click MainMenuPanel.PlayGame", "click MapGroups.ChooseLevelHandle 2", "wait 3");
            GameUI ui = Find<GameUI>();
            Assert.Equal("1600", ui.targetText.text);
            Assert.Equal("63", ui.timeText.text);
            AssertFullBoard(new[] { 2, 3, 4, 5, 6 });
            Assert.True(ui.guidePanel.gameObject.activeSelf);
            Assert.True(GlobalValues.isPause);

            Run("click GuidePanel.ResumeGame");
            Assert.True(GlobalValues.isPause);
            Run("wait 0.5");
            Assert.False(GlobalValues.isPause);
            Assert.False(ui.guidePanel.gameObject.activeSelf);
            Run("click GameUI.Pause", "click PausePanel.ReStart", "wait 0.5");
            Assert.False(Find<GuidePanel>().gameObject.activeSelf);
            Assert.False(GlobalValues.isPause);
        }

        [Fact]
        public void LinkingThreeFruitsDestroysThemScoresAndRefillsTheBoard()
        {
            PlayLevel(1);
            // Cells (0,1) and (0,2) take the type of (0,0), making a straight three-link. At 10
            // points a fruit that gives 30 points, and each fruit shows its own "+10" text.
            SetTypes(At(0, 0).type, (0, 1), (0, 2));
            Drag((0, 0), (0, 1), (0, 2));
            Assert.Equal(30, GlobalValues.Score);
            Assert.Equal(3, Engine.SceneComponents(false).OfType<Text>().Count(t => t.text == "+10"));
            Run("wait 2");
            AssertFullBoard(new[] { 1, 2, 3, 4, 5 });
        }

        [Fact]
        public void ShortLinksOtherKindsFarFruitsAndPauseDestroyNothing()
        {
            PlayLevel(1);
            Dot a = At(0, 0), b = At(0, 1), c = At(0, 2);
            SetTypes(a.type, (0, 1), (0, 2));
            // a.type % 5 + 1 steps to the next of level 1's types 1 to 5, so 5 becomes 1 and (1,1)
            // never matches the chain.
            At(1, 1).type = a.type % 5 + 1;
            Drag((0, 0), (0, 1));
            // The step from (0,0) to (0,2) is not adjacent and is skipped, and (0,1) then links,
            // so this chain, like the next one across the other-typed (1,1), ends with only two
            // fruits and destroys nothing.
            Drag((0, 0), (0, 2), (0, 1));
            Drag((0, 0), (1, 1), (0, 1));
            Assert.Equal(0, GlobalValues.Score);
            Assert.False(a.isSelected || b.isSelected || c.isSelected || At(1, 1).isSelected);
            Run("click GameUI.Pause", "wait 0.5");
            // While paused, LinkController's Update returns at once, so neither the press nor the
            // release does anything.
            Drag((0, 0), (0, 1), (0, 2));
            Assert.Equal(0, GlobalValues.Score);
            Assert.False(a.isSelected);
        }

        [Fact]
        public void LongLinksGiveALiveFruitAPowerShownByItsEffect()
        {
            PlayLevel(1);
            // Five fruits in a column give Power1, because 5 − 5 = 0. The twelve-fruit path below
            // runs up column 0 from row 0 to row 6, steps diagonally to (1,6) and goes down to
            // (1,2); min(12 − 5, 5) = 5 gives Power6.
            SetTypes(1, (0, 0), (0, 1), (0, 2), (0, 3), (0, 4));
            Drag((0, 0), (0, 1), (0, 2), (0, 3), (0, 4));
            Dot power = GlobalValues.FruitMap.Select(o => o.GetComponent<Dot>()).Single(d => d.GetComponentInChildren<Animator>() != null);
            Assert.Equal(Dot.PowerType.Power1, power.PType);
            Assert.False(power.isDestroy);
            Assert.True(power.GetComponentInChildren<Animator>().enabled);

            Run("wait 2");
            (int, int)[] twelve = Enumerable.Range(0, 7).Select(r => (0, r)).Concat(Enumerable.Range(2, 5).Reverse().Select(r => (1, r))).ToArray();
            SetTypes(2, twelve);
            Drag(twelve);
            Assert.Contains(GlobalValues.FruitMap.Select(o => o.GetComponent<Dot>()), d => !d.isDestroy && d.PType == Dot.PowerType.Power6);
        }

        [Fact]
        public void EachPowerDestroysItsCellsOnceWithItsSound()
        {
            // Each power's expected area and sound: Power1 covers a 3×3 square, Power2 its row,
            // Power3 its column, Power4 its row and column, Power5 every fruit of its type, and
            // Power6 a 7×7 square around the powered fruit.
            var powers = new (Dot.PowerType power, string clip, Func<Dot, Dot, bool> hits)[]
            {
                (Dot.PowerType.Power1, "clear1", (d, p) => Math.Abs(d.positionMap.x - p.positionMap.x) < 2 && Math.Abs(d.positionMap.y - p.positionMap.y) < 2),
                (Dot.PowerType.Power2, "clear1", (d, p) => d.positionMap.y == p.positionMap.y),
                (Dot.PowerType.Power3, "clear1", (d, p) => d.positionMap.x == p.positionMap.x),
                (Dot.PowerType.Power4, "clear2", (d, p) => d.positionMap.x == p.positionMap.x || d.positionMap.y == p.positionMap.y),
                (Dot.PowerType.Power5, "clear2", (d, p) => d.type == p.type),
                (Dot.PowerType.Power6, "clear3", (d, p) => Math.Abs(d.positionMap.x - p.positionMap.x) < 4 && Math.Abs(d.positionMap.y - p.positionMap.y) < 4),
            };
            PlayLevel(1);
            foreach (var (power, clip, hits) in powers)
            {
                // Each round restarts the level to get a fresh board. The board is copied before
                // the drag, so the fruits that are destroyed can still be checked: those in the
                // power's area plus the linked cells in column 1, rows 0 to 2, each worth 10
                // points.
                Run("click GameUI.Pause", "click PausePanel.ReStart", "wait 2.5");
                (int, int)[] link = { (1, 2), (1, 1), (1, 0) };
                SetTypes(1, link);
                Dot p = At(1, 2);
                p.SetPowerType(power);
                Dot[] board = GlobalValues.FruitMap.Select(o => o.GetComponent<Dot>()).ToArray();
                Assert.Contains("sound: " + clip, Drag(link));
                Assert.All(board, d => Assert.Equal(hits(d, p) || (d.positionMap.x == 1 && d.positionMap.y <= 2), d.isDestroy));
                Assert.Equal(10 * board.Count(d => d.isDestroy), GlobalValues.Score);
            }
        }

        [Fact]
        public void TimerRunsOnlyWhilePlayingAndAtZeroAReachedTargetWins()
        {
            PlayLevel(1);
            GameUI ui = Find<GameUI>();
            // 61 s − 2.5 s = 58.5 s, shown rounded up as 59. It stays at 59 through the pause.
            // After Resume's 0.5 s hide, about 0.9 s of play leaves roughly 57.6 s, shown as 58.
            Assert.Equal("59", ui.timeText.text);
            Run("click GameUI.Pause", "wait 5");
            Assert.Equal("59", ui.timeText.text);
            Run("click PausePanel.Resume", "wait 1.4");
            Assert.Equal("58", ui.timeText.text);
            // A score equal to the target counts as a win once the remaining time has run out.
            GlobalValues.Score = 1500;
            Run("wait 58");
            Assert.True(ui.winPanel.gameObject.activeSelf);
            Assert.False(ui.revivePanel.gameObject.activeSelf);
        }

        [Fact]
        public void WinCountsUpShowsStarsSavesAndNextPlaysTheNextLevel()
        {
            PlayLevel(1);
            // Against level 1's 1500 target, 1900 is above 1.2 × 1500 = 1800, which gives three
            // stars. The win also saves the high score and unlocks level 2.
            GlobalValues.Score = 1900;
            Run("wait 62");
            GameWinPanel win = Find<GameWinPanel>();
            Assert.Equal("1500", win.targetScore.text);
            Assert.Equal("1900", win.currentScore.text);
            Assert.Equal(3, win.stars.Count(s => s.activeSelf));
            Assert.Equal(3, Saved(1).Stars);
            Assert.Equal(1900, Saved(1).HightScore);
            Assert.False(Saved(2).Locked);
            Run("click GameWinPanel.Next");
            Assert.Equal(2, GlobalValues.level);
            Assert.Equal("1600", Find<GameUI>().targetText.text);
        }

        [Fact]
        public void StarBandsFollowTheTarget()
        {
            PlayLevel(1);
            GlobalValues.TargetScore = 2000;
            // With a 2000 target, 2200 (1.1 ×) is the lowest score for two stars and anything
            // above 2400 (1.2 ×) gives three.
            foreach ((int score, int stars) in new[] { (2199, 1), (2200, 2), (2400, 2), (2401, 3) })
            {
                GlobalValues.Score = score;
                Find<GameWinPanel>().Show(0f, () => { });
                Assert.Equal(stars, GlobalValues.Stars);
            }
        }

        [Fact]
        public void NextWaitsForTheStarGateAndTheLastLevelSavesAndWrapsToTheFirst()
        {
            // Level 21 is in the second group, which needs 50 stars, so only the second round
            // enables Next. Clicking a disabled Next leaves the level at 20.
            for (int level = 1; level <= 15; level++)
            {
                MapData.GetInstance().GetLevelData(level).Stars = 3;
            }
            // 46 or 47 stars before the win, 49 or 50 after it.
            foreach ((int more, bool open) in new[] { (1, false), (2, true) })
            {
                MapData.GetInstance().GetLevelData(16).Stars = more;
                MapData.GetInstance().GetLevelData(20).Stars = 0;
                PlayLevel(20);
                GlobalValues.Score = 9999;
                Run("wait 100");
                Assert.Equal(open, Find<GameWinPanel>().btnNextLevel.interactable);
                Run("click GameWinPanel.Next");
                Assert.Equal(open ? 21 : 20, GlobalValues.level);
                // Each round goes back to the main menu so that the next PlayLevel starts from
                // there.
                Run("click GameUI.Pause", "click PausePanel.Reback", "click MapUI.ReturnToMainMenu");
            }

            // Winning the last level still saves its three stars, and Next then goes back to level
            // 1.
            PlayLevel(100);
            GlobalValues.Score = 99999;
            Run("wait 260");
            Assert.Equal(3, Saved(100).Stars);
            Run("click GameWinPanel.Next");
            Assert.Equal(1, GlobalValues.level);
        }

        [Fact]
        public void ReviveAfterTheAdGivesTenSecondsAndOverOpensTheOverPanel()
        {
            // Score 0 is below the target when time runs out, so the revive panel opens. The ad
            // handler revives at once, and 0.5 s later the panel has hidden with 0 + 10 s on the
            // timer. Running out again and choosing Over opens the over panel.
            PlayLevel(1);
            Run("wait 60");
            GameUI ui = Find<GameUI>();
            Assert.True(ui.revivePanel.gameObject.activeSelf);
            Assert.False(ui.winPanel.gameObject.activeSelf);
            Run("click RevivePanel.ReviveByAds", "wait 0.5");
            Assert.False(ui.revivePanel.gameObject.activeSelf);
            Assert.False(GlobalValues.isPause);
            Assert.Equal("10", ui.timeText.text);
            Run("wait 10", "click RevivePanel.Over", "wait 2");
            Assert.False(ui.revivePanel.gameObject.activeSelf);
            Assert.True(ui.overPanel.gameObject.activeSelf);
        }

        [Fact]
        public void PauseStopsPlayAndResumesOnlyOnceThePanelHasHidden()
        {
            // Resume keeps play paused until the pause panel's 0.5 s hide has finished. ReStart
            // reloads the scene with a new GameUI whose Awake clears isPause, and Reback goes to
            // the map.
            PlayLevel(1);
            GameUI ui = Find<GameUI>();
            Run("click GameUI.Pause");
            Assert.True(GlobalValues.isPause);
            Assert.True(ui.pausePanel.gameObject.activeSelf);
            Run("wait 1", "click PausePanel.Resume");
            Assert.True(GlobalValues.isPause);
            Run("wait 0.5");
            Assert.False(GlobalValues.isPause);
            Assert.False(ui.pausePanel.gameObject.activeSelf);
            Run("click GameUI.Pause", "click PausePanel.ReStart");
            Assert.NotSame(ui, Find<GameUI>());
            Assert.False(GlobalValues.isPause);
            Run("click GameUI.Pause", "click PausePanel.Reback");
            Assert.NotNull(Find<MapGroups>());
        }

        [Fact]
        public void AnalyticsStartsWithItsAppKeyAndTheAppStoreChannel()
        {
            Assert.Contains("analytics: YOUR_UMENG_APP_KEY App Store", Output(Launch));
        }

        [Fact]
        public void ProgressLastsWhenTheProgramStartsAgain()
        {
            // 1700 against a 1500 target lies between 1650 and 1800 and so earns two stars. That
            // total, level 2's unlock, the high score and the sound being off must all be read
            // back after the relaunch.
            PlayLevel(1);
            GlobalValues.Score = 1700;
            Run("wait 62", "click GameWinPanel.Reback", "click MapUI.ReturnToMainMenu", "click MainMenuPanel.SwitchSound");
            Launch();
            Assert.False(AudioManager.IsON);
            Run("click MainMenuPanel.PlayGame");
            Assert.Equal("2", Find<MapUI>().starCountText.text);
            Assert.False(Engine.SceneComponents(true).OfType<LevelInfo>().ElementAt(1).lockObj.activeSelf);
            Assert.Equal(1700, MapData.GetInstance().GetLevelData(1).HightScore);
        }
    }
}
