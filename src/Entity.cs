/*
 * Base class that wires game events to handler methods by name. In Awake it finds the scene object
 * named GameEventManager. For each assigned event, it searches this type and any type derived from
 * it for a non-public instance method named exactly like the event, and wraps each match in a
 * GameEventListener. OnDestroy unregisters every listener it made.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

public class Entity : MonoBehaviour
{
    public List<GameEvent> listeningEvents;

    private List<GameEventListener> listeners; 
    protected GameEventManager gameEventManager;

    public virtual void Start()
    {
        
    }

    private void Awake()
    {
        RegisterGameEvents();
    }

    private void RegisterGameEvents()
    {
        listeners = new List<GameEventListener>();

        gameEventManager = GameObject.Find("GameEventManager").GetComponent<GameEventManager>();

        foreach (var gameEvent in listeningEvents) {
            if (gameEvent) {
                var baseEntity = this.GetType();
                // This scan of every type in the assembly is repeated for each event.
                var subClasses = Assembly.GetExecutingAssembly().GetTypes().Where(t => baseEntity.IsAssignableFrom(t));

                foreach (var subClass in subClasses) {
                    var handle = subClass.GetMethod(gameEvent.name, BindingFlags.Instance | BindingFlags.NonPublic);

                    if (handle != null) {
                        var listener = new GameEventListener(gameEvent, handle, this);
                
                        listeners.Add(listener);
                    }
                }
            }
        }
    }
        
    private void OnDestroy()
    {
        foreach (var listener in listeners) {
            listener.gameEvent.UnregisterListener(listener);
        }
    }
}
