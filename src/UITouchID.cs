using UnityEngine;

/// <summary>
/// The touch buttons, used as indices into UITouch.pressed and UITouch.down.
/// </summary>
public enum UITouchID
{
    Left,
    Right,
    Brake
}
