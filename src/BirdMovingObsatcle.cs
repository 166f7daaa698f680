/*
 * Moves the object back and forth without end between its start position and its first child's
 * position, at a linear pace. It mirrors its horizontal scale at each turn.
 */
using DG.Tweening;
using EduUtils.Visual;
using UnityEngine;

public class BirdMovingObsatcle : MonoBehaviour
{
    private Vector3 startPosition;
    private Vector3 endPosition;


    public TimeCalculator tweenSpeed = new TimeCalculator(11f, 5f);
    // Use this for initialization
    void Start()
    {
        startPosition = transform.position;
        // Both ends are read once here. The child moves with this object, so reading its position
        // later would give a shifted end.
        endPosition = transform.GetChild(0).position;

        move(true);
    }

    private void move(bool toEnd)
    {
        var to = toEnd ? endPosition : startPosition;

        var time = tweenSpeed.calcTime(transform.position, to);
        transform.DOMove(to, time).SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                move(!toEnd);

                var ls = transform.localScale;
                ls.x *= -1f;
                transform.localScale = ls;
            });
    }
}
