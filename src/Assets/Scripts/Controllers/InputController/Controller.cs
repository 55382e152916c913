/*
 * Abstract input controller base whose pan and release hooks default to no-ops.
 */
using Interfaces.Interactable;
using UnityEngine;

public abstract class Controller : MonoBehaviour
{
    public virtual void PanMove()
    {
    }

    public virtual void ForceRelease()
    {

    }
}
