/*
 * Turns pointer input into chains of fruits. A press over a live fruit starts a chain. While the
 * button is held, moving onto a fruit adds it when it is of the same type, not already in the
 * chain and next to the last one, diagonals included. On release, a chain of three or more is
 * destroyed, and a shorter chain is only unselected. A chain of five or more also gives one
 * randomly chosen live fruit without a power a power that grows with the chain's length. Input is
 * ignored entirely while GlobalValues.isPause is set.
 */
using System.Collections.Generic;
using FENTEDOR.Game.DDL;
using UnityEngine;

namespace FENTEDOR.Game.Runtime
{
    /// <summary>
    /// Links neighbouring fruits of one kind under the pointer; a release on three or more destroys them.
    /// </summary>
    public class LinkController : MonoBehaviour
    {
        private readonly List<Dot> linked = new List<Dot>();

        private void Update()
        {
            if (GlobalValues.isPause)
            {
                return;
            }

            // A press over empty space links nothing, so the held branch below sees an empty list
            // and ignores the rest of that drag.
            if (Input.GetMouseButtonDown(0))
            {
                Dot dot = DotUnderPointer();
                if (dot != null)
                {
                    Link(dot);
                }
            }
            else if (Input.GetMouseButton(0) && linked.Count > 0)
            {
                Dot dot = DotUnderPointer();
                Dot last = linked[linked.Count - 1];
                // Both coordinate differences must be at most 1: (0,0) to (1,1) links, (0,0) to
                // (0,2) does not, and moving back onto a fruit that is already linked adds
                // nothing.
                if (dot != null && dot.type == last.type && !linked.Contains(dot)
                    && Mathf.Abs(dot.positionMap.x - last.positionMap.x) <= 1 && Mathf.Abs(dot.positionMap.y - last.positionMap.y) <= 1)
                {
                    Link(dot);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                Release();
            }
        }

        private Dot DotUnderPointer()
        {
            // A hit on a collider without a Dot, such as the board's floor, counts as no fruit,
            // and so does a fruit already marked destroyed.
            Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            Dot dot = hit == null ? null : hit.GetComponent<Dot>();
            return dot == null || dot.isDestroy ? null : dot;
        }

        private void Link(Dot dot)
        {
            dot.isSelected = true;
            linked.Add(dot);
        }

        private void Release()
        {
            // For example, a two-fruit chain destroys nothing and only has isSelected cleared on
            // both fruits.
            if (linked.Count >= 3)
            {
                foreach (Dot dot in linked)
                {
                    dot.DotDestroy();
                }

                // 5 连给 Power1，10 连及以上给 Power6
                if (linked.Count >= 5)
                {
                    // The candidates leave out fruits marked destroyed and fruits that already
                    // hold a power, and if none are left no power is given.
                    List<Dot> live = new List<Dot>();
                    foreach (GameObject dotobj in GlobalValues.FruitMap)
                    {
                        Dot dot = dotobj.GetComponent<Dot>();
                        if (!dot.isDestroy && dot.PType == Dot.PowerType.None)
                        {
                            live.Add(dot);
                        }
                    }
                    if (live.Count > 0)
                    {
                        // The cast maps chain length to a power: 5 links give value 0 (Power1), 7
                        // give 2 (Power3), and 10 or more are capped at 5 (Power6). Random.Range
                        // with int bounds excludes the upper bound, so every index in the list can
                        // be chosen.
                        live[Random.Range(0, live.Count)].SetPowerType((Dot.PowerType)Mathf.Min(linked.Count - 5, 5));
                    }
                }
            }
            else
            {
                foreach (Dot dot in linked)
                {
                    dot.isSelected = false;
                }
            }
            // The chain is cleared after either outcome so that the next press starts a new chain.
            linked.Clear();
        }
    }
}
