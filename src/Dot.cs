/*
 * Represents one cell of the fruit grid. It tracks its column and row in positionMap, switches
 * between its Element and Selected child visuals each frame according to isSelected, and handles
 * its own removal. DotDestroy is the entry point: it marks the dot, runs the area clear for its
 * power type, plays the explosion, adds the score to GlobalValues.Score and, after a short delay,
 * hands the freed position to DotSpawn.DestroyListPos and drops the dot from
 * GlobalValues.FruitMap. The area clear calls DotDestroy on other dots in FruitMap, so the
 * isDestroy and isDestroying flags keep a chain of clears from reaching the same dot twice.
 */
using DG.Tweening;
using FENTEDOR.Game.Runtime;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FENTEDOR.Game.DDL
{
    public class Dot : MonoBehaviour
    {
        /// <summary>
        /// Column (x) and row (y) in the 7x7 grid, set by DotSpawn. RefreshPosmap lowers y when a
        /// dot at or below this one in the same column is removed.
        /// </summary>
        public Vector2 positionMap;
        /// <summary>
        /// One-based fruit kind: Explode reads bombFx[type - 1], and Power5Handle clears every dot
        /// that has the same value.
        /// </summary>
        public int type;

        /// <summary>
        /// Stays None until SetPowerType is called. Start sets it explicitly because the enum's
        /// default value 0 is Power1.
        /// </summary>
        private PowerType powerType;
        /// <summary>
        /// AddPowerEffect indexes this by the PowerType value, so entry 0 belongs to Power1 and
        /// entry 5 to Power6. None is never used as an index.
        /// </summary>
        public GameObject[] FruitPowerEffect;
        public GameObject[] bombFx;
        public GameObject scoreText;
        public bool isSelected;

        /// <summary>
        /// Points added to GlobalValues.Score when this dot is destroyed. ShowScore prints a plus
        /// sign only when the value is above zero.
        /// </summary>
        public int score = 10;

        /// <summary>
        /// Public marker read by the power handlers of other dots and by RefreshPosmap. A dot that
        /// is already being removed is neither cleared again nor shifted down.
        /// </summary>
        public bool isDestroy;

        public PowerType PType
        {
            get
            {
                return powerType;
            }
        }

        private GameObject selectedObj;
        private GameObject elementObj;
        private bool isDestroying;

        #region Unity Function

        // Use this for initialization
        private void Start()
        {
            elementObj = transform.Find("Element").gameObject;
            selectedObj = transform.Find("Selected").gameObject;
            powerType = PowerType.None;
            isDestroy = false;
            isSelected = false;
        }

        // Update is called once per frame
        private void Update()
        {
            // Update checks the flag every frame, so setting isSelected from outside is enough to
            // switch the visible child.
            if (isSelected)
            {
                Selected();
            }
            else
            {
                UnSelected();
            }
        }

        #endregion Unity Function

        /// <summary>
        /// Waits delayTime seconds of scaled game time and then runs callback. Because the
        /// coroutine runs on this component, it stops if the dot is destroyed first.
        /// </summary>
        private IEnumerator DelayAction(float delayTime, System.Action callback)
        {
            yield return new WaitForSeconds(delayTime);
            callback();
        }

        /// <summary>
        /// isDestroying stops a second run. Powers call DotDestroy on neighbours that can reach back
        /// to this dot, and without the guard the chain would recurse and score twice.
        /// </summary>
        public void DotDestroy()
        {
            if (isDestroying)
            {
                return;
            }

            // Both flags are set before any power handler runs. The handlers' isDestroy checks
            // then skip this dot, and any chained call back into it returns at once.
            isDestroy = true;
            isDestroying = true;

            // Each handler loops over FruitMap and calls DotDestroy on the dots it matches, so one
            // power can set off the powers of the dots it clears.
            switch (powerType)
            {
                case PowerType.Power1:
                    Power1Handle();
                    break;
                case PowerType.Power2:
                    Power2Handle();
                    break;
                case PowerType.Power3:
                    Power3Handle();
                    break;
                case PowerType.Power4:
                    Power4Handle();
                    break;
                case PowerType.Power5:
                    Power5Handle();
                    break;
                case PowerType.Power6:
                    Power6Handle();
                    break;
                default:
                    break;
            }
            Explode();

            ShowScore(score);
            // The running total is clamped, so a negative score value never takes it below zero.
            GlobalValues.Score += score;
            if (GlobalValues.Score < 0)
            {
                GlobalValues.Score = 0;
            }
            // The 0.1 second wait is shorter than the 0.2 second Destroy delay in Explode, so the
            // coroutine finishes before the object and its coroutines go away. Deferring the
            // refresh also leaves FruitMap unchanged while the power handlers are still iterating
            // over it.
            StartCoroutine(DelayAction(0.1f, () =>
            {
                RefreshPosmap();
            }));
        }

        /// <summary>
        /// Stores the power and attaches its effect. Passing None stores None but adds no effect.
        /// </summary>
        public void SetPowerType(PowerType pType)
        {
            powerType = pType;
            if (powerType != PowerType.None)
            {
                AddPowerEffect(powerType);
            }
        }

        private void Selected()
        {
            elementObj.SetActive(false);
            selectedObj.SetActive(true);
        }

        private void UnSelected()
        {
            elementObj.SetActive(true);
            selectedObj.SetActive(false);
        }

        /// <summary>
        /// Hides the sprite at once, while the object itself stays for 0.2 seconds. The explosion
        /// is a separate object chosen by type, so type must be between 1 and bombFx.Length.
        /// </summary>
        private void Explode()
        {
            GetComponentInChildren<SpriteRenderer>().enabled = false;
            Destroy(gameObject, 0.2f);
            Destroy(Instantiate(bombFx[type - 1], transform.position, Quaternion.identity), 0.5f);
        }

        private void ShowScore(int score)
        {
            // The score label is parented under GameUI, so the dot's world position is converted
            // to screen coordinates first.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            GameObject sText = Instantiate(scoreText);
            sText.transform.SetParent(GameUI.instance.transform);
            sText.transform.position = screenPos;
            Text t = sText.GetComponent<Text>();
            t.color = GetComponentInChildren<SpriteRenderer>().color;
            if (score > 0)
            {
                t.text = "+" + score.ToString();
            }
            else
            {
                t.text = score.ToString();
            }
            sText.transform.localScale = Vector3.zero;
            // The label grows from zero to full size over 0.8 seconds with an overshoot and is
            // destroyed when that scale tween completes. The move below lifts it 10 units over the
            // same time.
            sText.transform.DOScale(1, 0.8f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                Destroy(sText);
            });
            sText.transform.DOMoveY(sText.transform.position.y + 10, 0.8f);
        }

        private void RefreshPosmap()
        {
            // Queues the freed position for DotSpawn, which makes one replacement per queued
            // entry, one per frame.
            DotSpawn.DestroyListPos.Add(positionMap);

            // Every surviving dot in the same column whose world y is at or above this dot's moves
            // down one row in the map. For example, removing (2,1) turns (2,2) into (2,1) and
            // (2,3) into (2,2). This dot passes the height test itself but is skipped by its
            // isDestroy flag.
            foreach (GameObject dotobj in GlobalValues.FruitMap)
            {
                Dot dotScript = dotobj.GetComponent<Dot>();
                if (dotScript.positionMap.x == positionMap.x)
                {
                    if (dotobj.transform.position.y >= transform.position.y)
                    {
                        if (!dotScript.isDestroy)
                        {
                            dotScript.positionMap.y--;
                        }
                    }
                }
            }
            // The removal comes after the loop so that FruitMap is not modified while it is being
            // enumerated.
            GlobalValues.FruitMap.RemoveAt(GlobalValues.FruitMap.IndexOf(gameObject));
        }

        /// <summary>
        /// Clears the 3x3 block around this dot. For a dot at (3,3), that is every dot with x and y
        /// from 2 to 4.
        /// </summary>
        private void Power1Handle()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_CLEAR1));
            foreach (GameObject dotobj in GlobalValues.FruitMap)
            {
                Vector2 posMap = dotobj.GetComponent<Dot>().positionMap;
                if (Mathf.Abs(posMap.x - positionMap.x) < 2 && Mathf.Abs(posMap.y - positionMap.y) < 2 && !dotobj.GetComponent<Dot>().isDestroy)
                {
                    dotobj.GetComponent<Dot>().DotDestroy();
                }
            }
        }

        /// <summary>
        /// Clears the whole row that has the same y.
        /// </summary>
        private void Power2Handle()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_CLEAR1));
            foreach (GameObject dotobj in GlobalValues.FruitMap)
            {
                Dot dot = dotobj.GetComponent<Dot>();
                if (dot.positionMap.y == positionMap.y && !dot.isDestroy)
                {
                    dot.DotDestroy();
                }
            }
        }

        /// <summary>
        /// Clears the whole column that has the same x.
        /// </summary>
        private void Power3Handle()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_CLEAR1));
            foreach (GameObject dotobj in GlobalValues.FruitMap)
            {
                Dot dot = dotobj.GetComponent<Dot>();
                if (dot.positionMap.x == positionMap.x && !dot.isDestroy)
                {
                    dot.DotDestroy();
                }
            }
        }

        /// <summary>
        /// Clears both the row and the column through this dot, in a cross shape.
        /// </summary>
        private void Power4Handle()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_CLEAR2));
            foreach (GameObject dotobj in GlobalValues.FruitMap)
            {
                Dot dot = dotobj.GetComponent<Dot>();
                if (dot.positionMap.x == positionMap.x || dot.positionMap.y == positionMap.y)
                {
                    if (!dot.isDestroy)
                    {
                        dot.DotDestroy();
                    }
                }
            }
        }

        /// <summary>
        /// Clears every dot of the same type anywhere on the board.
        /// </summary>
        private void Power5Handle()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_CLEAR2));
            foreach (GameObject dotobj in GlobalValues.FruitMap)
            {
                Dot dot = dotobj.GetComponent<Dot>();
                if (dot.type == type)
                {
                    if (!dot.isDestroy)
                    {
                        dot.DotDestroy();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the 7x7 block where both distances are below 4. From the centre (3,3), it spans
        /// rows and columns 0 to 6.
        /// </summary>
        private void Power6Handle()
        {
            AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_CLEAR3));
            foreach (GameObject dotobj in GlobalValues.FruitMap)
            {
                Dot dot = dotobj.GetComponent<Dot>();
                if (!dot.isDestroy && Mathf.Abs(dot.positionMap.x - positionMap.x) < 4 && Mathf.Abs(dot.positionMap.y - positionMap.y) < 4)
                {
                    dot.DotDestroy();
                }
            }
        }

        /// <summary>
        /// Creates the effect prefab matching the power index at the dot's position with z 0.003.
        /// It is parented to the dot so it moves and is destroyed with it, and its Animator is
        /// switched on.
        /// </summary>
        private void AddPowerEffect(PowerType pt)
        {
            int ptIndex = (int)pt;
            GameObject powerEffect = Instantiate(FruitPowerEffect[ptIndex], new Vector3(transform.position.x, transform.position.y, 0.003f), FruitPowerEffect[ptIndex].transform.rotation);
            powerEffect.transform.parent = transform;
            powerEffect.GetComponent<Animator>().enabled = true;
        }

        /// <summary>
        /// Values 0 to 5 are the powers and match the FruitPowerEffect indices. None is last, so it
        /// is not the default value 0.
        /// </summary>
        public enum PowerType
        {
            Power1,
            Power2,
            Power3,
            Power4,
            Power5,
            Power6,
            None
        }
    }
}
