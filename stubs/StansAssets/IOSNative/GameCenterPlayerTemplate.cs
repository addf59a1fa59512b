// Stand-in for GameCenterPlayerTemplate of Stan's Assets iOS Native: a Game Center player's
// names, picture and id.
using UnityEngine;

public class GameCenterPlayerTemplate
{
    public GameCenterPlayerTemplate(string playerId, string alias, string displayName, Texture2D avatar)
    {
        this.playerId = playerId;
        this.alias = alias;
        this.displayName = displayName;
        this.avatar = avatar;
    }

    public string playerId { get; private set; }

    public string alias { get; private set; }

    public string displayName { get; private set; }

    public Texture2D avatar { get; private set; }
}
