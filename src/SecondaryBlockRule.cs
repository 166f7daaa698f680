/*
 * Extends the default random rule with a map from drawn numbers to the transforms placed for them.
 * On Reset, every number still in the map is passed to addBlock again.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.GameUtil.RandomizerRules;

public class SecondaryBlockRule : DefaultRandomRule
{
    public Dictionary<int, Transform> secondaryBlockList = new Dictionary<int, Transform>();

    public SecondaryBlockRule(int min, int max) : base(min, max)
    {

    }

    public void addSecondaryBlock(int index, Transform transform)
    {
        // Dictionary.Add throws if this index is already mapped.
        secondaryBlockList.Add(index, transform);
    }

    public void removeSecondaryBlock(int index)
    {
        secondaryBlockList.Remove(index);
    }

    public void removeSecondaryBlock(Transform transform)
    {
        int foundIndex = -1;
        // Scans every entry, and if the same transform sits under several keys, only the last
        // match is removed.
        foreach (int index in secondaryBlockList.Keys)
        {
            if (secondaryBlockList[index] == transform)
            {
                foundIndex = index;
            }
        }
        if (foundIndex != -1)
        {
            secondaryBlockList.Remove(foundIndex);
        }
    }

    public override void Reset()
    {
        base.Reset();
        foreach (int secondary in secondaryBlockList.Keys)
        {
            addBlock(secondary);
        }
    }
}
