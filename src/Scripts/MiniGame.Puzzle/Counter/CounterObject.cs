/*
 * Base for pressable counter items. Subclasses override the input, Reset and Finish hooks that
 * CounterController calls. They call TryIncriseCounter to report a press and learn whether it
 * matched.
 */
using UnityEngine;

public abstract class CounterObject : MonoBehaviour
{
    [HideInInspector]
    public CounterController counterController;

    public virtual void OnPressed(Vector3 position) { }
    public virtual void OnHolding(Vector3 position) { }
    public virtual void OnRelese(Vector3 position, bool isClick) { }


    public bool TryIncriseCounter()
    {
        return counterController.IncriseCounter(this.transform);
    }

    public virtual void Reset() { }
    public virtual void Finish() { }
}
