// Stand-in for GooglePlayerTemplate of Stan's Assets Android Native: a Google Play player's
// name, picture and id.
using UnityEngine;

public class GooglePlayerTemplate
{
    public GooglePlayerTemplate(string playerId, string name, Texture2D icon)
    {
        this.playerId = playerId;
        this.name = name;
        this.icon = icon;
    }

    public string playerId { get; private set; }

    public string name { get; private set; }

    public Texture2D icon { get; private set; }
}
