using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class JALVIBEXUtils
{
    // Maps i_Value from [i_InMin, i_InMax] to [i_OutMin, i_OutMax].
    public static float Scale(float i_Value, float i_InMin, float i_InMax, float i_OutMin, float i_OutMax)
    {
        return i_OutMin + (i_Value - i_InMin) * (i_OutMax - i_OutMin) / (i_InMax - i_InMin);
    }

    // Same as Scale, with i_Value first clamped to [i_InMin, i_InMax].
    public static float ClampedScale(float i_Value, float i_InMin, float i_InMax, float i_OutMin = 0f, float i_OutMax = 1f)
    {
        if (i_Value < i_InMin)
            i_Value = i_InMin;
        else if (i_Value > i_InMax)
            i_Value = i_InMax;

        return Scale(i_Value, i_InMin, i_InMax, i_OutMin, i_OutMax);
    }

    public static T Random<T>(this IEnumerable<T> i_Items)
    {
        List<T> items = i_Items.ToList();
        return items.Count == 0 ? default : items[UnityEngine.Random.Range(0, items.Count)];
    }

    public static T RandomRemove<T>(List<T> i_Items)
    {
        int index = UnityEngine.Random.Range(0, i_Items.Count);
        T item = i_Items[index];
        i_Items.RemoveAt(index);
        return item;
    }

    // Wraps i_Value around [i_Min, i_Max], both included: i_Max + 1 gives i_Min, i_Min - 1 gives i_Max.
    public static int Wrap(this int i_Value, int i_Min, int i_Max)
    {
        int range = i_Max - i_Min + 1;
        if (range <= 0)
            return i_Min;

        return ((i_Value - i_Min) % range + range) % range + i_Min;
    }

    public static bool Contains(this LayerMask i_LayerMask, int i_Layer)
    {
        return (i_LayerMask.value & (1 << i_Layer)) != 0;
    }

    // Turned a quarter counter-clockwise around the up axis, seen from above.
    public static Vector3 Rotate90CCW(this Vector3 i_Vector)
    {
        return new Vector3(-i_Vector.z, i_Vector.y, i_Vector.x);
    }
}
