using Yoonity;

/// <summary>Quests are on while the player is signed in to game services.</summary>
public class QuestsManager : Singleton<QuestsManager>
{
    public bool active;

    public void Initialize()
    {
        active = true;
    }

    public void Deactivate()
    {
        active = false;
    }
}
