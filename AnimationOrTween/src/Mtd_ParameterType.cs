/// <summary>
/// Where a material parameter comes from; the constant table's entries are External.
/// </summary>
public enum Mtd_ParameterType
{
    Internal,
    External
}

/// <summary>
/// Says which Value_ field of a Mtd_Parameter holds its data.
/// </summary>
public enum Mtd_ParameterValueType
{
    Bool,
    Int,
    Float,
    Float2,
    Float3,
    Float4
}
