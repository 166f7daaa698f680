/*
 * A mouse event component typed so its handlers receive the clicked BreadPaddle.
 */
using UnityEngine;
using EduUtils.Events;

public class BreadPaddleMouseEvent : GenericMouseEvent<BreadPaddle> {

}
