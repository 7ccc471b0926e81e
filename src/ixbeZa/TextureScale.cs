/*
 * Resizes a texture in place, sampling the old pixels bilinearly, so that GetPixel reads over the
 * new size afterwards.
 */
using UnityEngine;

namespace ixbeZa
{
    public static class TextureScale
    {
        public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
        {
            Color[] source = tex.GetPixels();
            int width = tex.width;
            int height = tex.height;
            // Corners map to corners. Scaling width 4 to 7 gives a ratio of 3/6 = 0.5, so x = 6
            // reads source column 3, the last one. A target size of 1 reads only column or row 0.
            float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1) : 0f;
            float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1) : 0f;
            Color[] scaled = new Color[newWidth * newHeight];

            for (int y = 0; y < newHeight; y++)
            {
                float sourceY = y * ratioY;
                int y0 = (int)sourceY;
                // Clamped so that the last row, and the last column below, do not read past the
                // edge.
                int y1 = Mathf.Min(y0 + 1, height - 1);
                for (int x = 0; x < newWidth; x++)
                {
                    float sourceX = x * ratioX;
                    int x0 = (int)sourceX;
                    int x1 = Mathf.Min(x0 + 1, width - 1);
                    Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], sourceX - x0);
                    Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], sourceX - x0);
                    scaled[y * newWidth + x] = Color.Lerp(bottom, top, sourceY - y0);
                }
            }

            // The texture is resized before SetPixels, so its pixel count matches the new array.
            tex.Resize(newWidth, newHeight);
            tex.SetPixels(scaled);
            tex.Apply();
        }
    }
}
