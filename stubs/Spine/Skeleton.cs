// Stand-in for the Spine runtime's skeleton, slots and attachments (namespace Spine). Skeleton data
// is not written, so FindSlot gives a blank slot with a blank region attachment for any name; the
// attachment members are plain fields.
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        readonly Dictionary<string, Slot> _slots = new Dictionary<string, Slot>();

        public Slot FindSlot(string slotName)
        {
            Slot slot;
            if (!_slots.TryGetValue(slotName, out slot))
            {
                _slots[slotName] = slot = new Slot { Attachment = new RegionAttachment(slotName) };
            }
            return slot;
        }

        /// <summary>A null name empties the slot; another name puts the skin's attachment of that name, a blank one, in place of what the slot held.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            Slot slot = FindSlot(slotName);
            if (attachmentName == null) slot.Attachment = null;
            else slot.Attachment = new RegionAttachment(attachmentName);
        }
    }

    public class Slot
    {
        public Attachment Attachment;
    }

    public abstract class Attachment
    {
        protected Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class RegionAttachment : Attachment
    {
        public object RendererObject;
        public float Width, Height, X, Y, Rotation, ScaleX = 1f, ScaleY = 1f;
        public float[] offset = new float[8];
        public string Path;

        public RegionAttachment(string name) : base(name) { }

        /// <summary>The renderer's texture coordinates; nothing is drawn, so nothing is kept.</summary>
        public void SetUVs(float u, float v, float u2, float v2, bool rotate) { }
    }

    public class MeshAttachment : Attachment
    {
        public object RendererObject;
        public string Path;
        public int[] Bones, Edges, Triangles;
        public float[] Vertices, RegionUVs;
        public int WorldVerticesLength, HullLength;
        public bool RegionRotate;
        public float RegionU, RegionV, RegionU2, RegionV2;

        public MeshAttachment(string name) : base(name) { }

        /// <summary>The renderer's texture coordinates; nothing is drawn, so nothing is kept.</summary>
        public void UpdateUVs() { }
    }

    public class AtlasRegion
    {
        public int width, height, originalWidth, originalHeight;
        public bool rotate;
        public AtlasPage page;
    }

    public class AtlasPage
    {
        public string name;
        public int width, height;
        public TextureWrap uWrap, vWrap;
        public object rendererObject;
    }

    public enum TextureWrap
    {
        ClampToEdge = 33071
    }
}
