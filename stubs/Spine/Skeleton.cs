// Stand-in for the Spine runtime data model (spine-csharp ≤ 4.0): skeleton data, skins, slots, attachments, animations, events.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;
        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Count * 2);
            Items[Count++] = item;
        }
    }

    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }
    }

    public class Event
    {
        public Event(float time, EventData data) { Time = time; Data = data; Int = data.Int; Float = data.Float; String = data.String; }
        public EventData Data { get; }
        public float Time { get; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }
    }

    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }

        // Events with lastTime < time <= t, wrapping for loops as the event timeline does.
        internal void CollectEvents(float lastTime, float time, bool loop, List<Event> fired)
        {
            if (loop && Duration != 0) { time %= Duration; if (lastTime > 0) lastTime %= Duration; }
            if (lastTime > time) { foreach (var e in events) if (e.Time > lastTime) fired.Add(e); lastTime = -1; }
            foreach (var e in events) if (e.Time > lastTime && e.Time <= time) fired.Add(e);
        }
    }

    public class Attachment
    {
        public Attachment(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public class Skin
    {
        readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();
        public Skin(string name) { Name = name ?? throw new ArgumentNullException(nameof(name)); }
        public string Name { get; }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (attachment == null) throw new ArgumentNullException(nameof(attachment), "attachment cannot be null.");
            attachments[(slotIndex, name)] = attachment;
        }
        public Attachment GetAttachment(int slotIndex, string name) => attachments.TryGetValue((slotIndex, name), out var a) ? a : null;
        public void RemoveAttachment(int slotIndex, string name) => attachments.Remove((slotIndex, name));
        public void AddSkin(Skin skin) { foreach (var kv in skin.attachments) attachments[kv.Key] = kv.Value; }
        /// <summary>
        /// CopySkin shares the same Attachment objects here, whereas Spine's CopySkin puts copies
        /// of the attachments into this skin.
        /// </summary>
        public void CopySkin(Skin skin) => AddSkin(skin);

        // Swaps in this skin's attachments wherever the old skin's attachment is showing.
        internal void AttachAll(Skeleton skeleton, Skin oldSkin)
        {
            foreach (var kv in oldSkin.attachments)
            {
                Slot slot = skeleton.Slots.Items[kv.Key.Item1];
                if (slot.Attachment != kv.Value) continue;
                var a = GetAttachment(kv.Key.Item1, kv.Key.Item2);
                if (a != null) slot.Attachment = a;
            }
        }
    }

    public class SlotData
    {
        public SlotData(int index, string name) { Index = index; Name = name; }
        public int Index { get; }
        public string Name { get; }
        public string AttachmentName { get; set; }
    }

    public class Slot
    {
        public Slot(SlotData data, Skeleton skeleton) { Data = data; Skeleton = skeleton; SetToSetupPose(); }
        public SlotData Data { get; }
        public Skeleton Skeleton { get; }
        public Attachment Attachment { get; set; }
        public float R { get; set; } = 1;
        public float G { get; set; } = 1;
        public float B { get; set; } = 1;
        public float A { get; set; } = 1;

        public void SetToSetupPose()
        {
            // Color resets to opaque white here, whereas Spine copies the setup color from the
            // SlotData, which has no color in this stub.
            R = G = B = A = 1;
            Attachment = Data.AttachmentName == null ? null : Skeleton.GetAttachment(Data.Index, Data.AttachmentName);
        }
        public override string ToString() => Data.Name;
    }

    public class SkeletonData
    {
        /// <summary>
        /// Each SkeletonData here starts with an empty skin named default as DefaultSkin; in Spine
        /// a new SkeletonData has no skins and a null DefaultSkin until a loader fills them.
        /// </summary>
        public SkeletonData() { DefaultSkin = new Skin("default"); Skins.Add(DefaultSkin); }
        public ExposedList<SlotData> Slots { get; } = new ExposedList<SlotData>();
        public ExposedList<Skin> Skins { get; } = new ExposedList<Skin>();
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
        public Skin DefaultSkin { get; set; }

        public Skin FindSkin(string skinName)
        {
            for (int i = 0; i < Skins.Count; i++) if (Skins.Items[i].Name == skinName) return Skins.Items[i];
            return null;
        }
        public int FindSlotIndex(string slotName)
        {
            for (int i = 0; i < Slots.Count; i++) if (Slots.Items[i].Name == slotName) return i;
            return -1;
        }
        public Animation FindAnimation(string animationName)
        {
            for (int i = 0; i < Animations.Count; i++) if (Animations.Items[i].Name == animationName) return Animations.Items[i];
            return null;
        }
    }

    public class Skeleton
    {
        float time;

        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            for (int i = 0; i < data.Slots.Count; i++) Slots.Add(new Slot(data.Slots.Items[i], this));
        }
        public SkeletonData Data { get; }
        public ExposedList<Slot> Slots { get; } = new ExposedList<Slot>();
        public Skin Skin { get; set; }
        public float R { get; set; } = 1;
        public float G { get; set; } = 1;
        public float B { get; set; } = 1;
        public float A { get; set; } = 1;

        public void Update(float delta) { time += delta; }
        public void SetToSetupPose() { SetBonesToSetupPose(); SetSlotsToSetupPose(); }
        /// <summary>
        /// Empty here because this skeleton has no bones, whereas Spine resets every bone and
        /// constraint to its setup pose.
        /// </summary>
        public void SetBonesToSetupPose() { }
        public void SetSlotsToSetupPose() { for (int i = 0; i < Slots.Count; i++) Slots.Items[i].SetToSetupPose(); }

        public Slot FindSlot(string slotName)
        {
            for (int i = 0; i < Slots.Count; i++) if (Slots.Items[i].Data.Name == slotName) return Slots.Items[i];
            return null;
        }

        public void SetSkin(string skinName)
        {
            Skin skin = Data.FindSkin(skinName);
            if (skin == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            SetSkin(skin);
        }
        public void SetSkin(Skin newSkin)
        {
            if (newSkin == Skin) return;
            if (newSkin != null)
            {
                if (Skin != null) newSkin.AttachAll(this, Skin);
                else
                    for (int i = 0; i < Slots.Count; i++)
                    {
                        string name = Slots.Items[i].Data.AttachmentName;
                        var a = name == null ? null : newSkin.GetAttachment(i, name);
                        if (a != null) Slots.Items[i].Attachment = a;
                    }
            }
            Skin = newSkin;
        }

        public Attachment GetAttachment(string slotName, string attachmentName) => GetAttachment(Data.FindSlotIndex(slotName), attachmentName);
        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            var a = Skin?.GetAttachment(slotIndex, attachmentName);
            return a ?? Data.DefaultSkin?.GetAttachment(slotIndex, attachmentName);
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            Slot slot = FindSlot(slotName) ?? throw new ArgumentException("Slot not found: " + slotName, nameof(slotName));
            Attachment a = null;
            if (attachmentName != null)
            {
                a = GetAttachment(slot.Data.Index, attachmentName);
                if (a == null) throw new ArgumentException("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            }
            slot.Attachment = a;
        }
    }
}
