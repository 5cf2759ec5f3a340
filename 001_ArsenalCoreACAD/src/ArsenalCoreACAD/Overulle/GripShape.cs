namespace ArsenalCoreACAD.Overulle;

/// <summary>
/// Outline drawn for a CustonGrip.
/// </summary>
public enum GripShape
{
    square,
    triangle,
    circle,
    arrow,
    boublearrow,
    text
}

/// <summary>
/// Level of detail shared by all custom entities.
/// </summary>
public enum GeoDetail
{
    Undefined
}
