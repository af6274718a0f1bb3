/*
 * Holds one parsed material entry; only the Value_ field matching ValueType carries data.
 */
using System;
using UnityEngine;

public class Mtd_Parameter
{
    public Mtd_ParameterType ParameterType;

    public string Name;

    public Mtd_ParameterValueType ValueType;
    public bool Value_Bool;
    public int Value_Int;
    public float Value_Float;
    public float[] Value_Float2, Value_Float3, Value_Float4;
}
