/*
 * Gives fruit objects a mouse-event component whose handlers receive the clicked CocoaFruit, as
 * FruitCollector's fruitClick expects.
 */
using UnityEngine;
using UnityEngine.Events;


using EduUtils.Events;

/// <summary>
/// Empty body: all event behaviour comes from GenericMouseEvent&lt;CocoaFruit&gt;.
/// </summary>
public class CocoaFruitEvent : GenericMouseEvent<CocoaFruit> {
    
}
