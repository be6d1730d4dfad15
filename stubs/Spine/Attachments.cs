// Stand-in for the Spine runtime's attachments: the named Attachment, the MeshAttachment with its atlas
// region values and UVs, and the AtlasRegion it is drawn from. Nothing is drawn; the values are kept.
using System;

namespace Spine
{
    public abstract class Attachment
    {
        protected Attachment(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            Name = name;
        }
        public string Name { get; private set; }
        public override string ToString() { return Name; }
    }

    public class MeshAttachment : Attachment
    {
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
        /// <summary>Vertex UVs in 0..1 of the region, as authored; UpdateUVs maps them onto the atlas page.</summary>
        public float[] regionUVs = new float[0];
        public float[] uvs = new float[0];

        public MeshAttachment(string name) : base(name) { }

        public object RendererObject { get; set; }
        public float RegionU { get; set; }
        public float RegionV { get; set; }
        public float RegionU2 { get; set; }
        public float RegionV2 { get; set; }
        public bool RegionRotate { get; set; }

        public void UpdateUVs()
        {
            float u = RegionU, v = RegionV, w = RegionU2 - RegionU, h = RegionV2 - RegionV;
            if (uvs.Length != regionUVs.Length) uvs = new float[regionUVs.Length];
            for (int i = 0; i + 1 < regionUVs.Length; i += 2)
            {
                if (RegionRotate)
                {
                    uvs[i] = u + regionUVs[i + 1] * w;
                    uvs[i + 1] = v + h - regionUVs[i] * h;
                }
                else
                {
                    uvs[i] = u + regionUVs[i] * w;
                    uvs[i + 1] = v + regionUVs[i + 1] * h;
                }
            }
        }
    }

    /// <summary>A packed image's place on its atlas page, in UVs and pixels.</summary>
    public class AtlasRegion
    {
        public float u, v, u2, v2;
        public float offsetX, offsetY;
        public int width, height, originalWidth, originalHeight;
        public bool rotate;
    }
}
