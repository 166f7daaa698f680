/*
 * Mouse event component whose handlers receive the clicked MilkCrate.
 */
using UnityEngine;
using EduUtils.Events;

public class MilkCrateEvent : GenericMouseEvent<MilkCrate>
{
}
