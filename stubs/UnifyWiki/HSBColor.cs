// Stand-in for the Unify Community Wiki "HSBColor" script: a colour as hue, saturation, brightness and alpha, each in [0, 1].
using System;
using UnityEngine;

public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    /// <summary>The hue, saturation and brightness of an RGB colour; alpha kept.</summary>
    public HSBColor(Color col)
    {
        float r = col.r;
        float g = col.g;
        float bl = col.b;
        float max = Math.Max(r, Math.Max(g, bl));
        float min = Math.Min(r, Math.Min(g, bl));
        float delta = max - min;

        float hue = 0f;
        if (delta > 0f)
        {
            if (max == r)
            {
                hue = (g - bl) / delta;
                if (hue < 0f)
                {
                    hue += 6f;
                }
            }
            else if (max == g)
            {
                hue = (bl - r) / delta + 2f;
            }
            else
            {
                hue = (r - g) / delta + 4f;
            }
            hue /= 6f;
        }

        h = hue;
        s = max > 0f ? delta / max : 0f;
        b = max;
        a = col.a;
    }

    /// <summary>The RGB colour of this hue, saturation and brightness; alpha kept.</summary>
    public Color ToColor()
    {
        float value = Mathf.Clamp01(b);
        float saturation = Mathf.Clamp01(s);
        if (saturation <= 0f)
        {
            return new Color(value, value, value, a);
        }

        float sector = (h - (float)Math.Floor(h)) * 6f;
        int i = (int)Math.Floor(sector);
        float f = sector - i;
        float p = value * (1f - saturation);
        float q = value * (1f - saturation * f);
        float t = value * (1f - saturation * (1f - f));
        switch (i % 6)
        {
            case 0: return new Color(value, t, p, a);
            case 1: return new Color(q, value, p, a);
            case 2: return new Color(p, value, t, a);
            case 3: return new Color(p, q, value, a);
            case 4: return new Color(t, p, value, a);
            default: return new Color(value, p, q, a);
        }
    }
}
