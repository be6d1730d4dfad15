// Stand-in for the Spine runtime's skeleton model: SkeletonData (the setup: bones, slots, skins,
// animations), BoneData, SlotData, Skin, and the posed Skeleton with its Bones and Slots. A name the
// caller asks for (bone, slot, skin, animation) that the data lacks is added to the data on first use,
// and an animation made so lasts SkeletonData.DefaultDuration with no timelines. Data given beforehand
// (a skeleton file, or animations with their own duration and timelines, slots, attachments) is used
// as it is.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        /// <summary>Length in seconds of an animation the data did not hold before it was asked for.</summary>
        public const float DefaultDuration = 1f;

        public string name;
        public ExposedList<BoneData> bones = new ExposedList<BoneData>();
        public ExposedList<SlotData> slots = new ExposedList<SlotData>();
        public ExposedList<Skin> skins = new ExposedList<Skin>();
        public Skin defaultSkin;
        public ExposedList<Animation> animations = new ExposedList<Animation>();

        public SkeletonData()
        {
            bones.Add(new BoneData(0, "root", null));
            defaultSkin = new Skin("default");
            skins.Add(defaultSkin);
        }

        public BoneData FindBone(string boneName)
        {
            if (boneName == null) throw new ArgumentNullException("boneName");
            foreach (BoneData b in bones) if (b.name == boneName) return b;
            BoneData made = new BoneData(bones.Count, boneName, bones.Items[0]);
            bones.Add(made);
            return made;
        }

        public SlotData FindSlot(string slotName)
        {
            if (slotName == null) throw new ArgumentNullException("slotName");
            foreach (SlotData s in slots) if (s.name == slotName) return s;
            SlotData made = new SlotData(slots.Count, slotName, bones.Items[0]);
            slots.Add(made);
            return made;
        }

        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException("skinName");
            foreach (Skin s in skins) if (s.name == skinName) return s;
            Skin made = new Skin(skinName);
            skins.Add(made);
            return made;
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName");
            foreach (Animation a in animations) if (a.name == animationName) return a;
            Animation made = new Animation(animationName, new ExposedList<Timeline>(), DefaultDuration);
            animations.Add(made);
            return made;
        }
    }

    public class BoneData
    {
        public int index;
        public string name;
        public BoneData parent;
        public float x, y, rotation, scaleX = 1, scaleY = 1;

        public BoneData(int index, string name, BoneData parent)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.index = index; this.name = name; this.parent = parent;
        }
    }

    public class SlotData
    {
        public int index;
        public string name;
        public BoneData boneData;
        public float r = 1, g = 1, b = 1, a = 1;
        public string attachmentName;

        public SlotData(int index, string name, BoneData boneData)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.index = index; this.name = name; this.boneData = boneData;
        }
        public string Name { get { return name; } }
    }

    /// <summary>Attachments by slot index and name.</summary>
    public class Skin
    {
        public string name;
        readonly Dictionary<(int, string), Attachment> m_attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.name = name;
        }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (attachment == null) throw new ArgumentNullException("attachment");
            m_attachments[(slotIndex, name)] = attachment;
        }
        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment found;
            return m_attachments.TryGetValue((slotIndex, name), out found) ? found : null;
        }
        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments)
        {
            foreach (KeyValuePair<(int, string), Attachment> pair in m_attachments) if (pair.Key.Item1 == slotIndex) attachments.Add(pair.Value);
        }
    }

    /// <summary>A posed instance of SkeletonData. It grows with its data when a new name is asked for.</summary>
    public class Skeleton
    {
        public SkeletonData data;
        public ExposedList<Bone> bones = new ExposedList<Bone>();
        public ExposedList<Slot> slots = new ExposedList<Slot>();
        public Skin skin;
        public float a = 1;
        public float time, x, y;

        public Skeleton(SkeletonData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data;
            Sync();
            UpdateWorldTransform();
        }

        public ExposedList<Slot> Slots { get { return slots; } }
        public float A { get { return a; } set { a = value; } }

        /// <summary>Adds a bone or slot for each one the data gained since.</summary>
        void Sync()
        {
            for (int i = bones.Count; i < data.bones.Count; i++)
            {
                BoneData bd = data.bones.Items[i];
                bones.Add(new Bone(bd, this, bd.parent == null ? null : bones.Items[bd.parent.index]));
            }
            for (int i = slots.Count; i < data.slots.Count; i++)
            {
                SlotData sd = data.slots.Items[i];
                slots.Add(new Slot(sd, bones.Items[sd.boneData.index]));
            }
        }

        public void Update(float delta) { time += delta; }

        public void UpdateWorldTransform()
        {
            for (int i = 0; i < bones.Count; i++) bones.Items[i].UpdateWorldTransform();
        }

        public Bone FindBone(string boneName)
        {
            BoneData bd = data.FindBone(boneName);
            Sync();
            return bones.Items[bd.index];
        }
        public Slot FindSlot(string slotName)
        {
            SlotData sd = data.FindSlot(slotName);
            Sync();
            return slots.Items[sd.index];
        }
        public int FindSlotIndex(string slotName) { return FindSlot(slotName).data.index; }

        public void SetSkin(string skinName) { SetSkin(data.FindSkin(skinName)); }

        /// <summary>Each slot takes the new skin's attachment of the name it shows, or of its setup name
        /// when it shows none.</summary>
        public void SetSkin(Skin newSkin)
        {
            if (newSkin != null)
                for (int i = 0; i < slots.Count; i++)
                {
                    Slot slot = slots.Items[i];
                    string shown = slot.attachment != null ? slot.attachment.Name : slot.data.attachmentName;
                    Attachment found = shown == null ? null : newSkin.GetAttachment(i, shown);
                    if (found != null) slot.attachment = found;
                }
            skin = newSkin;
        }

        /// <summary>From the skin, else from the default skin; null when neither has it.</summary>
        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            if (attachmentName == null) throw new ArgumentNullException("attachmentName");
            Attachment found = skin == null ? null : skin.GetAttachment(slotIndex, attachmentName);
            return found ?? (data.defaultSkin == null ? null : data.defaultSkin.GetAttachment(slotIndex, attachmentName));
        }
    }

    /// <summary>A posed bone; UpdateWorldTransform composes its local pose with its parent's.</summary>
    public class Bone
    {
        public BoneData data;
        public Skeleton skeleton;
        public Bone parent;
        public float x, y, rotation, scaleX, scaleY;
        public float a = 1, b, c, d = 1, worldX, worldY;

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data; this.skeleton = skeleton; this.parent = parent;
            x = data.x; y = data.y; rotation = data.rotation; scaleX = data.scaleX; scaleY = data.scaleY;
        }

        public void UpdateWorldTransform()
        {
            double rad = rotation * Math.PI / 180;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            float la = cos * scaleX, lb = -sin * scaleY, lc = sin * scaleX, ld = cos * scaleY;
            if (parent == null)
            {
                a = la; b = lb; c = lc; d = ld;
                worldX = x + skeleton.x; worldY = y + skeleton.y;
                return;
            }
            float pa = parent.a, pb = parent.b, pc = parent.c, pd = parent.d;
            worldX = pa * x + pb * y + parent.worldX;
            worldY = pc * x + pd * y + parent.worldY;
            a = pa * la + pb * lc; b = pa * lb + pb * ld;
            c = pc * la + pd * lc; d = pc * lb + pd * ld;
        }
    }

    /// <summary>A slot's colour and the attachment it shows, set up from its SlotData.</summary>
    public class Slot
    {
        public SlotData data;
        public Bone bone;
        public float r, g, b, a;
        public Attachment attachment;

        public Slot(SlotData data, Bone bone)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data; this.bone = bone;
            r = data.r; g = data.g; b = data.b; a = data.a;
            if (data.attachmentName != null) attachment = bone.skeleton.GetAttachment(data.index, data.attachmentName);
        }

        public float A { get { return a; } set { a = value; } }
    }
}
