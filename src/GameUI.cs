/*
 * Loads the chosen level's settings into GlobalValues in Awake, counts the timer down in Update
 * while play is not paused and, when it reaches zero, opens the win panel if the score has reached
 * the target, otherwise the revive panel. GlobalValues.isPause is the shared switch: the
 * new-player guide, Pause and the time-out set it. Revive clears it only in the revive panel's
 * hide callback, so play resumes once the panel has gone. The texts are refreshed on every frame,
 * even while paused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENTEDOR.Game.DDL
{
    /// <summary>
    /// The game scene's canvas: starts the level, runs its timer and opens the panels.
    /// </summary>
    public class GameUI : MonoBehaviour
    {
        public static GameUI instance;

        public PausePanel pausePanel;
        public GuidePanel guidePanel;
        public GameWinPanel winPanel;
        public RevivePanel revivePanel;
        public Panel overPanel;

        public Text scoreText;
        public Text targetText;
        public Text timeText;

        /// <summary>
        /// Seconds left in the level. Revive adds 10 to it, and it is never read back from the
        /// saved data once the level has started.
        /// </summary>
        private float time;

        // Awake, so DotSpawn.Start already reads this level's fruits.
        private void Awake()
        {
            instance = this;
            LevelData levelData = MapData.GetInstance().GetLevelData(GlobalValues.level);
            GlobalValues.FruitCollect = levelData.Fruits;
            GlobalValues.TargetScore = levelData.TargetScore;
            GlobalValues.Score = 0;
            GlobalValues.BestScore = levelData.HightScore;
            GlobalValues.Stars = 0;
            GlobalValues.isPause = false;
            time = levelData.LimitTime;
        }

        private void Start()
        {
            // 新玩家先看引导
            if (PlayerPrefs.GetInt(Constant.NEWPLAYER, 0) == 0)
            {
                GlobalValues.isPause = true;
                guidePanel.Show(0.4f, () => { });
            }
        }

        private void Update()
        {
            scoreText.text = GlobalValues.Score.ToString();
            targetText.text = GlobalValues.TargetScore.ToString();
            // Rounded up, so 58.5 s left shows as "59" and only 0 s shows "0".
            timeText.text = Mathf.CeilToInt(time).ToString();
            if (GlobalValues.isPause)
            {
                return;
            }

            time -= Time.deltaTime;
            // Setting isPause here makes the time-out fire once, because later frames return
            // before the countdown.
            if (time <= 0f)
            {
                time = 0f;
                GlobalValues.isPause = true;
                if (GlobalValues.Score >= GlobalValues.TargetScore)
                {
                    winPanel.Show(0.5f, () => { });
                }
                else
                {
                    revivePanel.Show(0.5f, () => { });
                }
            }
        }

        public void Pause()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
            GlobalValues.isPause = true;
            pausePanel.Show(0.4f, () => { });
        }

        public void Revive()
        {
            revivePanel.Hide(0.4f, () =>
            {
                // Added to whatever is left, which is 0 after a time-out, so the timer then shows
                // "10".
                time += 10f;
                GlobalValues.isPause = false;
            });
        }
    }
}
