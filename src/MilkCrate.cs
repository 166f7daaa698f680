/*
 * Holds one crate's bottle sprites and its hidden answer number. Setting FullBottles marks that
 * many bottles full and hides the number, and reading it counts bottles showing index 2.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Events;

public class MilkCrate : MonoBehaviour
{
    public ObjectSequence[] milkBottles;

    public ObjectSequence number;

    public bool canClick = true;

    List<int> blocked = new List<int>();

    /// <summary>
    /// The value must be 1 to milkBottles.Length: it indexes isFull and selects number child value
    /// - 1, so 1 shows the first number sprite.
    /// </summary>
    public int FullBottles
    {
        get
        {
            int count = 0;
            foreach(ObjectSequence bottle in milkBottles)
            {
                if (bottle.CurrentChildIndex == 2)
                    count++;
            }

            return count;
        }
        set
        {
            setFullBottles(value);
            number.setCurrentChildIndex(value - 1);
            number.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Example: guessing 4 twice returns true, then false.
    /// </summary>
    public bool canClickBad(int guess)
    {
        if (blocked.Contains(guess))
            return false;

        blocked.Add(guess);
        return true;
    }


    /// <summary>
    /// Example with five bottles and a count of 3: three flags are true and pass through
    /// ArrayUtils.randomize. Those slots get index 2 and the rest get 0 or 1 at even odds, so
    /// FullBottles reads back 3.
    /// </summary>
    void setFullBottles(int count)
    {
        bool[] isFull = new bool[milkBottles.Length];

        for(int i = 0; i < count; i++)
        {
            isFull[i] = true;
        }

        for(int i = count; i < isFull.Length; i++)
        {
            isFull[i] = false;
        }

        EduUtils.Common.ArrayUtils.randomize(ref isFull);

        for (int i = 0; i < milkBottles.Length; i++)
        {
            if (isFull[i])
                milkBottles[i].setCurrentChildIndex(2);

            else
                milkBottles[i].setCurrentChildIndex(Random.Range(0.0f, 1.0f) < 0.5f ? 0 : 1);
        }
    }
}
