/*
 * Adds ToInt to any enum by unboxing it through object, so only int-backed enums cast.
 */
using UnityEngine;
using System;

public static class EnumExtention
{
    public static int ToInt(this Enum value)
    {
        return (int)(object)value;
    }
}
