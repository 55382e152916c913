namespace Interfaces.Tasks
{
    // What a TaskCondition waits for (serialized in TaskCondition.conditionEvent: keep the order).
    public enum ConditionEvent
    {
        /// <summary>
        /// New events go after OpenZoomZone; inserting one shifts every stored value.
        /// </summary>
        Collected,
        Clicked,
        Selected,
        Deselected,
        DroppedOn,
        StayInTime,
        StayOnMove,
        CompleteMiniGame,
        CompleteKeypad,
        MiniGameSkipped,
        Shaken,
        OpenZoomZone
    }
}
