// Stand-in for Unity's immediate-mode GUI: records the texts drawn in the OnGUI pass and answers
// button clicks queued by Engine.ClickButton.
namespace UnityEngine;

public static class GUI
{
    public static void Label(Rect position, string text)
    {
        if (Engine.s_guiPassLabels != null)
        {
            Engine.s_guiPassLabels.Add(text);
        }
    }

    public static bool Button(Rect position, string text)
    {
        if (Engine.s_guiPassButtons == null)
        {
            return false;
        }
        Engine.s_guiPassButtons.Add(text);
        return Engine.s_pendingClicks.Remove(text);
    }
}
