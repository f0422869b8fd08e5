using UnityEngine;

// Texture resampling.
internal static class ii
{
	// A copy scaled by scale (box filter, averaged in linear light with the given gamma), border pixels cropped
	// from each side first; written into target when it has the size, named name when given.
	internal static Texture2D Scale(Texture2D source, float scale, bool mipChain, float gamma, int border, Texture2D target, string name)
	{
		int sw = source.width - 2 * border, sh = source.height - 2 * border;
		// The output is never below 1x1; for example, a 100 px inner width at scale 0.25 gives 25.
		int w = Mathf.Max(1, (int)(sw * scale)), h = Mathf.Max(1, (int)(sh * scale));
		// An existing target is reused only at the exact size; otherwise a new RGBA32 texture
		// replaces it.
		if (target == null || target.width != w || target.height != h)
		{
			target = new Texture2D(w, h, TextureFormat.RGBA32, mipChain);
		}
		if (name != null)
		{
			target.name = name;
		}
		Color32[] src = source.GetPixels32(), dst = new Color32[w * h];
		float[] sum = new float[4];
		for (int y = 0; y < h; y++)
		{
			for (int x = 0; x < w; x++)
			{
				// The source box for this output pixel covers at least one pixel, so upscaling
				// repeats pixels. For example, with sw 100 and w 25, x 3 reads columns border+12
				// to border+15.
				int x0 = border + x * sw / w, x1 = Mathf.Max(x0 + 1, border + (x + 1) * sw / w);
				int y0 = border + y * sh / h, y1 = Mathf.Max(y0 + 1, border + (y + 1) * sh / h);
				System.Array.Clear(sum, 0, 4);
				for (int sy = y0; sy < y1; sy++)
				{
					for (int sx = x0; sx < x1; sx++)
					{
						// Rows are indexed with the full source width, because the border is
						// applied as an offset in x0 and y0.
						Color32 c = src[sy * source.width + sx];
						// Colour is averaged after raising to gamma and converted back in Level.
						// Alpha is averaged linearly.
						sum[0] += Mathf.Pow(c.r / 255f, gamma);
						sum[1] += Mathf.Pow(c.g / 255f, gamma);
						sum[2] += Mathf.Pow(c.b / 255f, gamma);
						sum[3] += c.a / 255f;
					}
				}
				float n = (x1 - x0) * (y1 - y0);
				dst[y * w + x] = new Color32(Level(sum[0] / n, gamma), Level(sum[1] / n, gamma), Level(sum[2] / n, gamma), (byte)(sum[3] / n * 255f + 0.5f));
			}
		}
		target.SetPixels32(dst);
		target.Apply(mipChain, false);
		return target;
	}

	private static byte Level(float linear, float gamma)
	{
		// Adding 0.5 before the cast rounds to the nearest byte.
		return (byte)(Mathf.Pow(linear, 1f / gamma) * 255f + 0.5f);
	}
}
