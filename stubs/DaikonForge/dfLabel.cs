// Stand-in for Daikon Forge GUI (DFGUI): the text label and sprite controls.
using UnityEngine;

public class dfLabel : dfControl
{
    [SerializeField] private string m_text = "";
    [SerializeField] private float m_textScale = 1f;
    private dfFontBase m_font;

    public event PropertyChangedEventHandler<string> TextChanged;

    public string Text
    {
        get { return m_text; }
        set
        {
            string text = value ?? "";
            if (m_text == text)
            {
                return;
            }
            m_text = text;
            if (TextChanged != null)
            {
                TextChanged(this, text);
            }
        }
    }

    public float TextScale
    {
        get { return m_textScale; }
        set { m_textScale = value; }
    }

    public dfFontBase Font
    {
        get
        {
            if (m_font == null)
            {
                m_font = new dfFontBase();
            }
            return m_font;
        }
        set { m_font = value; }
    }

    // The game's cheap text setter (UITimer.cs); here it simply sets Text.
    public void SetTextSimple(string text)
    {
        Text = text;
    }
}

public class dfSprite : dfControl
{
    [SerializeField] private string m_spriteName;

    public string SpriteName
    {
        get { return m_spriteName; }
        set { m_spriteName = value; }
    }
}
