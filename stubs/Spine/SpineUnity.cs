// Stand-in for spine-unity ≤ 4.0 (Spine.Unity): SkeletonDataAsset filled by the host, SkeletonAnimation/SkeletonGraphic advanced by frame time, attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine.Unity
{
    // Holds what the exported skeleton file would: animations (name, duration), event keys, slots and skin attachments.
    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable] public class AnimationInfo { public string name; public float duration; }
        [Serializable] public class EventKey { public string animation; public float time; public string name; public int intValue; public float floatValue; public string stringValue; }
        [Serializable] public class SlotInfo { public string name; public string attachment; }
        [Serializable] public class SkinAttachment { public string skin; public string slot; public string attachment; }

        public List<AnimationInfo> animations = new List<AnimationInfo>();
        public List<EventKey> events = new List<EventKey>();
        public List<SlotInfo> slots = new List<SlotInfo>();
        public List<string> skins = new List<string>();
        public List<SkinAttachment> attachments = new List<SkinAttachment>();

        [NonSerialized] SkeletonData skeletonData;

        public void Clear() { skeletonData = null; }

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData != null) return skeletonData;
            var d = new SkeletonData();
            foreach (var s in slots) d.Slots.Add(new SlotData(d.Slots.Count, s.name) { AttachmentName = string.IsNullOrEmpty(s.attachment) ? null : s.attachment });
            foreach (var s in skins) SkinOf(d, s);
            foreach (var a in attachments)
            {
                int i = d.FindSlotIndex(a.slot);
                if (i < 0) { i = d.Slots.Count; d.Slots.Add(new SlotData(i, a.slot)); }
                SkinOf(d, a.skin).SetAttachment(i, a.attachment, new Attachment(a.attachment));
            }
            foreach (var a in animations) d.Animations.Add(new Animation(a.name, a.duration));
            foreach (var e in events.OrderBy(e => e.time))
            {
                var anim = d.FindAnimation(e.animation);
                if (anim == null) d.Animations.Add(anim = new Animation(e.animation, 1f));
                anim.events.Add(new Event(e.time, new EventData(e.name) { Int = e.intValue, Float = e.floatValue, String = e.stringValue }));
            }
            return skeletonData = d;
        }

        static Skin SkinOf(SkeletonData d, string name)
        {
            if (string.IsNullOrEmpty(name)) name = "default";
            var s = d.FindSkin(name);
            if (s == null) d.Skins.Add(s = new Skin(name));
            return s;
        }

        internal static SkeletonData DataOf(SkeletonDataAsset asset) => asset != null ? asset.GetSkeletonData(false) : new SkeletonData();
    }

    // SkeletonRenderer and SkeletonAnimation in one: the skeleton and its AnimationState, created on Awake or first use.
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public SpriteMaskInteraction maskInteraction;
        public bool loop;
        public float timeScale = 1;
        [SerializeField] string _animationName;

        [NonSerialized] Skeleton _skeleton;
        [NonSerialized] Spine.AnimationState _state;
        [NonSerialized] SkeletonAnimation _owner; // a clone copied from an initialised one starts afresh

        public Skeleton skeleton { get { Initialize(false); return _skeleton; } set { _skeleton = value; } }
        public Skeleton Skeleton => skeleton;
        public Spine.AnimationState state => AnimationState;
        public Spine.AnimationState AnimationState { get { Initialize(false); return _state; } }

        public string AnimationName
        {
            get { Initialize(false); return _state.GetCurrent(0)?.Animation.Name; }
            set
            {
                Initialize(false);
                if (_animationName == value)
                {
                    TrackEntry entry = _state.GetCurrent(0);
                    if (entry != null && entry.Loop == loop) return;
                }
                _animationName = value;
                // As in Initialize, an unknown name plays the one-second fallback here, where
                // spine-unity ignores it.
                if (string.IsNullOrEmpty(value)) _state.ClearTrack(0);
                else _state.SetAnimation(0, value, loop);
            }
        }

        public virtual void Initialize(bool overwrite)
        {
            if (_owner == this && !overwrite) return;
            _owner = this;
            // A missing asset still gives an empty skeleton and state here, whereas spine-unity's
            // Initialize returns without building a skeleton when skeletonDataAsset is unset.
            var data = SkeletonDataAsset.DataOf(skeletonDataAsset);
            _skeleton = new Skeleton(data);
            _state = new Spine.AnimationState(data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") _skeleton.SetSkin(initialSkinName);
            if (!string.IsNullOrEmpty(_animationName))
            {
                // A name the data lacks still plays here, as the one-second animation
                // AnimationState falls back to; spine-unity looks the name up first and starts
                // nothing when it is not found.
                _state.SetAnimation(0, _animationName, loop);
                Update(0);
            }
        }

        public virtual void ClearState()
        {
            if (_owner != this) return;
            _skeleton.SetToSetupPose();
            _state.ClearTracks();
        }

        public virtual void Awake() { Initialize(false); }
        public virtual void Update() { Update(Time.deltaTime); }

        public virtual void Update(float deltaTime)
        {
            Initialize(false);
            deltaTime *= timeScale;
            _skeleton.Update(deltaTime);
            _state.Update(deltaTime);
            _state.Apply(_skeleton);
        }
    }

    // The UI variant (a MaskableGraphic in spine-unity; only its animation side is kept here).
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1;
        public bool freeze;

        [NonSerialized] Skeleton _skeleton;
        [NonSerialized] Spine.AnimationState _state;
        [NonSerialized] SkeletonGraphic _owner;

        public Skeleton Skeleton { get { Initialize(false); return _skeleton; } set { _skeleton = value; } }
        public Spine.AnimationState AnimationState { get { Initialize(false); return _state; } }

        public void Initialize(bool overwrite)
        {
            if (_owner == this && !overwrite) return;
            _owner = this;
            var data = SkeletonDataAsset.DataOf(skeletonDataAsset);
            _skeleton = new Skeleton(data);
            _state = new Spine.AnimationState(data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") _skeleton.SetSkin(initialSkinName);
            if (!string.IsNullOrEmpty(startingAnimation)) _state.SetAnimation(0, startingAnimation, startingLoop);
        }

        public virtual void Awake() { Initialize(false); }
        public virtual void Update() { if (!freeze) Update(Time.deltaTime); }

        public virtual void Update(float deltaTime)
        {
            Initialize(false);
            deltaTime *= timeScale;
            _skeleton.Update(deltaTime);
            _state.Update(deltaTime);
            _state.Apply(_skeleton);
        }
    }

    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton s) => new Color(s.R, s.G, s.B, s.A);
        public static void SetColor(this Skeleton skeleton, Color color) { skeleton.A = color.a; skeleton.R = color.r; skeleton.G = color.g; skeleton.B = color.b; }
    }

    public abstract class SpineAttributeBase : PropertyAttribute
    {
        public string dataField = "";
        public string startsWith = "";
        public bool includeNone = true;
        public bool fallbackToTextField = false;
    }

    public class SpineAnimation : SpineAttributeBase
    {
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.startsWith = startsWith; this.dataField = dataField; this.includeNone = includeNone; this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineSkin : SpineAttributeBase
    {
        public bool defaultAsEmptyString = false;
        public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false, bool defaultAsEmptyString = false)
        {
            this.startsWith = startsWith; this.dataField = dataField; this.includeNone = includeNone; this.fallbackToTextField = fallbackToTextField;
            this.defaultAsEmptyString = defaultAsEmptyString;
        }
    }
}
