/*
 * Serializable description of one reaction step: the type field picks which per-kind payload
 * object is used, and PerformAction dispatches to it. Only the payload that matches type is read,
 * so the others can stay at their defaults. The animation, toggle, event and custom-animation
 * payloads receive reactionId. The message, sound and block-click payloads run without it.
 */
using System;
using UnityEngine;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class ActionToPerform
    {

        /// <summary>
        /// Unity stores this enum by its int value, so the member order is part of the saved data,
        /// and inserting a member in the middle shifts the meaning of existing assets.
        /// </summary>
        public enum ActionToPerformTypes
        {
            ToggleGameObject,
            PlayAnimation,
            ExecuteEvent,
            SendMessage,
            PlaySound,
            BlockClick,
            CustomAction,
            CustomAnimation
        }
        public ActionToPerformTypes type;
        public string reactionId;
        public AnimationToPerform animationToPerform;
        public ToggleToPerform toggleToPerform;
        public EventToPerform eventToPerform;
        public SendMessageToPerform messageToPerform;
        public SoundToPerform soundToPerform;
        public BlockClickToPerform blockClickToPerform;
        public CustomAction customActionToPerform;
        public CustomAnimation customAnimationToPerform;

        /// <summary>
        /// The payload for the selected type must be non-null, because each case calls into it with
        /// no null check.
        /// </summary>
        public void PerformAction()
        {
            switch (type)
            {
                case ActionToPerformTypes.PlayAnimation:
                    animationToPerform.PerformAnimation(reactionId);
                    break;
                case ActionToPerformTypes.ToggleGameObject:
                    toggleToPerform.PerformToggle(reactionId);
                    break;
                case ActionToPerformTypes.ExecuteEvent:
                    eventToPerform.PerformEvent(reactionId);
                    break;
                case ActionToPerformTypes.SendMessage:
                    messageToPerform.PerformSend();
                    break;
                case ActionToPerformTypes.PlaySound:
                    soundToPerform.PerformSound();
                    break;
                case ActionToPerformTypes.BlockClick:
                    blockClickToPerform.PerformBlock();
                    break;
                case ActionToPerformTypes.CustomAnimation:
                    customAnimationToPerform.PerformAnimation(reactionId);
                    break;
                case ActionToPerformTypes.CustomAction:
                    break;
                // Reached only by values outside the declared members, such as an int cast into
                // the enum.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


    }
}
