/*
 * Shows the level-win screen: it rates the score against the target as one to three stars, saves
 * progress, and then animates the result. After the base panel's show finishes, the score counts
 * up from zero, and the earned stars pop in before the caller's callback runs. GlobalValues.Stars
 * is set before DataSave reads it, so the rating must come first. The buttons reload the map or
 * game scene, and Next moves to the following level.
 */
using System;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

namespace FENTEDOR.Game.DDL
{
    public class GameWinPanel : Panel
    {
        public Text targetScore;
        public Text currentScore;
        public Button btnNextLevel;
        public GameObject[] stars;
        private int tweenScore;

        public override void Show(float duringTime, Action endCallback)
        {
            int tScore = GlobalValues.TargetScore;
            int cScore = GlobalValues.Score;

            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_WIN), 1);

            // A score below 110% of the target (rounded up) earns one star, a score up to 120%
            // earns two, and anything higher earns three.
            if (cScore < Mathf.CeilToInt(tScore * 1.1f))
            {
                GlobalValues.Stars = 1;
            }
            else if (cScore <= Mathf.CeilToInt(tScore * 1.2f))
            {
                GlobalValues.Stars = 2;
            }
            else
            {
                GlobalValues.Stars = 3;
            }

            targetScore.text = tScore.ToString();

            // The count-up and the star reveal wait until the panel's own show animation ends, and
            // endCallback fires only when the count-up completes.
            base.Show(duringTime, () =>
            {
                DOTween.To(() => 0,
                            x => tweenScore = x,
                            cScore,
                            1)
                    .OnUpdate(() => { currentScore.text = tweenScore.ToString(); })
                    .OnComplete(() =>
                    {
                        ShowStars(GlobalValues.Stars);
                        endCallback.Invoke();
                    });

                currentScore.transform.DOScale(1.1f, 0.2f)
                    .SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        currentScore.transform.DOScale(1f, 0.2f);
                    });
            });

            // Saving happens at once rather than after the animation, and it uses the star rating
            // set above.
            DataSave();

            // After levels 20, 40, 60 and 80, Next is disabled unless the stars totalled across
            // levels reach 50, 100, 150 or 200 respectively.
            int currentStars = GameManager.instance.GetStarsCount();
            if (GlobalValues.level == 20 && currentStars < 50) btnNextLevel.interactable = false;
            if (GlobalValues.level == 40 && currentStars < 100) btnNextLevel.interactable = false;
            if (GlobalValues.level == 60 && currentStars < 150) btnNextLevel.interactable = false;
            if (GlobalValues.level == 80 && currentStars < 200) btnNextLevel.interactable = false;
        }

        private void ShowStars(int num)
        {
            Debug.Log("Show Stars " + num);

            var start = 1;

            for (int i = 0; i < num; i++)
            {
                stars[i].SetActive(true);
                stars[i].transform.localScale = Vector3.zero;
                // The delays stagger the stars, so they appear at 1, 1.5 and 2 seconds.
                stars[i].transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetDelay(start + i * 0.5f);
            }
        }

        public void Reback()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON), 1);
            SceneManager.LoadScene(Constant.SCENEINDEX_MAP);
        }

        public void Restart()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON), 1);
            SceneManager.LoadScene(Constant.SCENEINDEX_GAME);
        }

        public void Next()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON), 1);
            GlobalValues.level++;
            // After level 100, play wraps back to level 1.
            if (GlobalValues.level > 100)
            {
                GlobalValues.level = 1;
            }
            SceneManager.LoadScene(Constant.SCENEINDEX_GAME);
        }

        private void DataSave()
        {
            LevelData levelData = MapData.GetInstance().GetLevelData(GlobalValues.level);
            // Each stored value is only ever raised, so a weaker replay never lowers a record.
            if (GlobalValues.Score > GlobalValues.BestScore)
            {
                GlobalValues.BestScore = GlobalValues.Score;
            }

            if (GlobalValues.BestScore > levelData.HightScore)
            {
                levelData.HightScore = GlobalValues.BestScore;
            }

            if (GlobalValues.Stars > levelData.Stars)
            {
                levelData.Stars = GlobalValues.Stars;
            }

            // The next level is unlocked only if the level list holds a level beyond the current
            // one.
            if (GlobalValues.level < MapData.GetInstance().GetLevelList().Count)
                MapData.GetInstance().GetLevelData(GlobalValues.level + 1).Locked = false;
            MapData.GetInstance().Save();
        }
    }
}
