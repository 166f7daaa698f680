/*
 * Binds the generic mouse event component to SelectableGameObject targets.
 */
using UnityEngine;
using EduUtils.Events;

public class SelectableMouseEvent : GenericMouseEvent<SelectableGameObject> {

}
