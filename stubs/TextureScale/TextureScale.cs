// Stand-in for TextureScale, the public-domain helper script of the Unify community wiki that
// scales a texture in place: a bilinear scaler over the texture's pixels.
using UnityEngine;

/// <summary>
/// This stub scales on the calling thread, one pixel at a time, while the public helper splits the
/// work over several threads.
/// </summary>
public static class TextureScale
{
    public static void Bilinear(Texture2D texture, int width, int height)
    {
        int oldWidth = texture.width;
        int oldHeight = texture.height;
        Color[] old = new Color[oldWidth * oldHeight];
        for (int y = 0; y < oldHeight; y++)
        {
            for (int x = 0; x < oldWidth; x++)
            {
                old[y * oldWidth + x] = texture.GetPixel(x, y);
            }
        }
        texture.Resize(width, height);
        float ratioX = width > 1 ? (oldWidth - 1f) / (width - 1) : 0f;
        float ratioY = height > 1 ? (oldHeight - 1f) / (height - 1) : 0f;
        for (int y = 0; y < height; y++)
        {
            int y1 = (int)(y * ratioY);
            int y2 = Mathf.Min(y1 + 1, oldHeight - 1);
            float ty = y * ratioY - y1;
            for (int x = 0; x < width; x++)
            {
                int x1 = (int)(x * ratioX);
                int x2 = Mathf.Min(x1 + 1, oldWidth - 1);
                float tx = x * ratioX - x1;
                Color top = Color.Lerp(old[y1 * oldWidth + x1], old[y1 * oldWidth + x2], tx);
                Color bottom = Color.Lerp(old[y2 * oldWidth + x1], old[y2 * oldWidth + x2], tx);
                texture.SetPixel(x, y, Color.Lerp(top, bottom, ty));
            }
        }
        texture.Apply();
    }
}
