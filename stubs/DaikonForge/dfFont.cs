// Stand-in for Daikon Forge GUI (DFGUI): a font with a fixed glyph size and its text measurer.
// Every character is CharWidth wide and every line LineHeight high; no glyphs are rendered.
using UnityEngine;

public class dfFontBase
{
    public float CharWidth = 10f;
    public float LineHeight = 16f;

    public dfFontRendererBase ObtainRenderer()
    {
        return new dfFontRendererBase(this);
    }
}

public class dfFontRendererBase
{
    private readonly dfFontBase m_font;

    public dfFontRendererBase(dfFontBase font)
    {
        m_font = font;
    }

    // Width of the longest line and height of all lines, at scale 1.
    public Vector2 MeasureString(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new Vector2(0f, 0f);
        }
        string[] lines = text.Replace("\r\n", "\n").Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            if (line.Length > longest)
            {
                longest = line.Length;
            }
        }
        return new Vector2(longest * m_font.CharWidth, lines.Length * m_font.LineHeight);
    }
}
