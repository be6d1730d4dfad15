// Stand-in for the community TextureScale script (global TextureScale): resamples a Texture2D's pixels
// to a new size in place, blending the four nearest (Bilinear).
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        int w = tex.width, h = tex.height;
        Color[] from = tex.GetPixels();
        Color[] to = new Color[Mathf.Max(newWidth, 0) * Mathf.Max(newHeight, 0)];
        if (w > 0 && h > 0 && from.Length >= w * h)
            for (int y = 0; y < newHeight; y++)
                for (int x = 0; x < newWidth; x++)
                {
                    // The centre of the new pixel, in the old pixel grid.
                    float sx = (x + 0.5f) * w / newWidth - 0.5f, sy = (y + 0.5f) * h / newHeight - 0.5f;
                    sx = Mathf.Clamp(sx, 0, w - 1); sy = Mathf.Clamp(sy, 0, h - 1);
                    int x0 = (int)sx, y0 = (int)sy, x1 = Mathf.Min(x0 + 1, w - 1), y1 = Mathf.Min(y0 + 1, h - 1);
                    float fx = sx - x0, fy = sy - y0;
                    Color bottom = Color.Lerp(from[y0 * w + x0], from[y0 * w + x1], fx);
                    Color top = Color.Lerp(from[y1 * w + x0], from[y1 * w + x1], fx);
                    to[y * newWidth + x] = Color.Lerp(bottom, top, fy);
                }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(to);
        tex.Apply();
    }
}
