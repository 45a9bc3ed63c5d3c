using System.Reflection;

/// <summary>
/// Binds one handler method of an entity to a game event, and registers itself with the event.
/// </summary>
public class GameEventListener
{
    public GameEvent gameEvent;

    private MethodInfo handle;
    private Entity target;

    public GameEventListener(GameEvent gameEvent, MethodInfo handle, Entity target)
    {
        this.gameEvent = gameEvent;
        this.handle = handle;
        this.target = target;

        gameEvent.RegisterListener(this);
    }

    public void OnEventRaised()
    {
        handle.Invoke(target, null);
    }
}
