using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An event asset: raising it calls every registered listener. Its name is the name of the handler
/// methods that Entity binds to it.
/// </summary>
public class GameEvent : ScriptableObject
{
    private readonly List<GameEventListener> listeners = new List<GameEventListener>();

    public void Raise()
    {
        // Iterates over a copy, since a handler may create or destroy entities, which register or
        // unregister listeners.
        foreach (var listener in listeners.ToArray()) {
            listener.OnEventRaised();
        }
    }

    public void RegisterListener(GameEventListener listener)
    {
        listeners.Add(listener);
    }

    public void UnregisterListener(GameEventListener listener)
    {
        listeners.Remove(listener);
    }
}
