/*
 * A serializable FarmerGridElement version of MultiDimensionalArray that passes its size to the
 * base.
 */
using UnityEngine;

[System.Serializable]
public class MultiDimensionalFarmerElementArray : EduUtils.Common.MultiDimensionalArray<FarmerGridElement>
{
    public MultiDimensionalFarmerElementArray(int size)
        : base(size)
    {

    }
}
