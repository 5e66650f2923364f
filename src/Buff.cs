/*
 * Base type whose three virtual hooks do nothing until a subclass overrides them.
 */
using UnityEngine;

public class Buff
{
    public virtual void OnTakeOverPerfect()
    {
    }

    public virtual void OnTakeOverGood()
    {
    }

    public virtual void OnUpdate()
    {
    }
}
