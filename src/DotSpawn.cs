/*
 * Builds the 7x7 fruit grid at startup and refills it as dots are removed. Start clears the shared
 * static lists and creates 49 dots, each with a random type drawn from GlobalValues.FruitCollect,
 * registering them in GlobalValues.FruitMap. Dot.RefreshPosmap appends freed grid positions to
 * DestroyListPos. Each frame, Update and CheckSpawn take the first entry, and FruitSpawn creates a
 * replacement on top of that column, placed above earlier replacements from the same wave by posy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENTEDOR.Game.DDL
{
    public class DotSpawn : MonoBehaviour
    {
        public GameObject dot;
        public Color[] dotColors;
        public GameObject screenscale;

        public static float[] posx = { -2.55f, -1.7f, -0.85f, 0, 0.85f, 1.7f, 2.55f };
        /// <summary>
        /// Column x offsets in screenscale's local space, indexed by column 0 to 6. Start and
        /// FruitSpawn read these.
        /// </summary>
        public static float[] localposx = { -2.1f, -1.4f, -0.7f, 0, 0.7f, 1.4f, 2.1f };

        public int count;

        /// <summary>
        /// Static queue of freed grid positions, filled by Dot.RefreshPosmap and drained one entry
        /// per frame by CheckSpawn.
        /// </summary>
        public static List<Vector2> DestroyListPos = new List<Vector2>();

        private int id;
        private int dotIndex;
        /// <summary>
        /// Per-column count of replacements spawned in the current refill wave. The counts reset
        /// only when the queue is empty, so each new dot in a wave starts higher than the one
        /// before.
        /// </summary>
        private int[] posy = new int[7];
        /// <summary>
        /// True means no spawn is due. Update clears it whenever the queue has entries, and
        /// CheckSpawn sets it again after one spawn.
        /// </summary>
        private bool isSpawn = true;
        // Use this for initialization
        private void Start()
        {
            // FruitMap and DestroyListPos are static, so they are cleared first so dots and refills
            // from a previous level do not stay in them.
            GlobalValues.FruitMap.Clear();
            DestroyListPos.Clear();

            //Random Fruit
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    // Random.Range(0, 5) with integers returns 0 to 4, so FruitCollect needs at
                    // least five entries. The chosen value becomes the type and, minus one, the
                    // index into dotColors.
                    int fruitIndex = Random.Range(0, 5);
                    // The prefab itself is edited before each Instantiate, so the clone copies
                    // these colours, the type and the grid position.
                    dot.transform.Find("Element").GetComponent<SpriteRenderer>().color = dotColors[GlobalValues.FruitCollect[fruitIndex] - 1];
                    dot.transform.Find("Selected").GetComponent<SpriteRenderer>().color = dotColors[GlobalValues.FruitCollect[fruitIndex] - 1];
                    dot.GetComponent<Dot>().type = GlobalValues.FruitCollect[fruitIndex];
                    dot.GetComponent<Dot>().positionMap = new Vector2(i, j);

                    // Rows start 6.5 units up and are spaced 0.9 apart: row 0 sits at 6.5 and row
                    // 6 at 11.9.
                    Vector3 pos = new Vector3(localposx[i], 6.5f + (j * 0.9f), -1);
                    GameObject dotobj = Instantiate(dot);
                    dotobj.name = (dotIndex++).ToString();
                    dotobj.transform.parent = screenscale.transform;
                    dotobj.transform.localPosition = pos;
                    dotobj.transform.localScale = Vector3.one;
                    GlobalValues.FruitMap.Add(dotobj);
                    id++;
                }
            }
        }

        // Update is called once per frame
        private void Update()
        {
            count = DestroyListPos.Count;
            if (count > 0)
            {
                isSpawn = false;
            }
            else
            {
                posy[0] = 0;
                posy[1] = 0;
                posy[2] = 0;
                posy[3] = 0;
                posy[4] = 0;
                posy[5] = 0;
                posy[6] = 0;
            }
            // CheckSpawn runs every frame. With isSpawn set as above, at most one replacement is
            // made per frame.
            CheckSpawn();
        }

        private void CheckSpawn()
        {
            if (isSpawn)
            {
                return;
            }

            // The oldest freed position is handled first. The column's count rises only after the
            // spawn, so the first replacement in a wave uses posy 0.
            FruitSpawn(dot, DestroyListPos[0]);
            int i = (int)DestroyListPos[0].x;
            posy[i]++;
            DestroyListPos.RemoveAt(0);
            isSpawn = true;
        }

        private void FruitSpawn(GameObject objSpawn, Vector2 posMap)
        {
            int fruitIndex = Random.Range(0, 5);
            objSpawn.transform.Find("Element").GetComponent<SpriteRenderer>().color = dotColors[GlobalValues.FruitCollect[fruitIndex] - 1];
            objSpawn.transform.Find("Selected").GetComponent<SpriteRenderer>().color = dotColors[GlobalValues.FruitCollect[fruitIndex] - 1];
            objSpawn.GetComponent<Dot>().type = GlobalValues.FruitCollect[fruitIndex];
            // The new row equals the number of dots left in that column, which places the
            // replacement on top. For example, a column of 7 that lost one dot has 6 left, so the
            // new dot takes row 6.
            int count = 0;
            foreach (GameObject dotobj in GlobalValues.FruitMap)
            {
                if (dotobj.GetComponent<Dot>().positionMap.x == posMap.x)
                {
                    count++;
                }
            }
            objSpawn.GetComponent<Dot>().positionMap = new Vector2(posMap.x, count);

            // Spawn height rises by 1.3 for each earlier replacement in this wave. The third
            // replacement in column 2 has posy[2] = 2 and starts at 6.5 + 2.6 = 9.1.
            Vector3 pos = new Vector3(localposx[(int)posMap.x], 6.5f + (1.3f * posy[(int)posMap.x]), objSpawn.transform.position.z);
            GameObject spawned = Instantiate(objSpawn);
            spawned.name = (dotIndex++).ToString();
            spawned.transform.parent = screenscale.transform;
            spawned.transform.localScale = Vector3.one;
            spawned.transform.localPosition = pos;
            GlobalValues.FruitMap.Add(spawned);
        }

        /// <summary>
        /// Returns the index of the entry with the smallest y, and the first such entry when
        /// several tie. An empty list throws at listdes[0].
        /// </summary>
        private int MinPos(List<Vector2> listdes)
        {
            Vector2 min = listdes[0];
            foreach (Vector2 p in listdes)
            {
                if (min.y > p.y)
                {
                    min = p;
                }
            }
            return listdes.IndexOf(min);
        }
    }
}
