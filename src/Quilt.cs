/*
 * Holds one quilt column that repeats a pattern of shade indices. Init paints the starting
 * elements with the pattern in order, addSegment stacks each new segment one yStep below the last,
 * and moveUp raises the whole quilt by the same step. nextGood names the pattern entry expected
 * next, and isDone turns true after toAsk moves.
 */
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.Events;


public class Quilt : MonoBehaviour
{

    public int[] pattern;
    public ObjectSequence[] elements;
    private List<ObjectSequence> allSegments = new List<ObjectSequence>();

    public int nextGood;


    public float yStep = 1.4f;
    private float moveCount;

    public bool isDone;

    public int toAsk = 12;
    
    // Use this for initialization
    void Start () {
        initialY = transform.position.y;
	}

    private int _patternIndex = 0;

    /// <summary>
    /// Returns the current index and then advances it. With pattern [a, b], three elements get a,
    /// b, a, and nextGood ends on b.
    /// </summary>
    private int patternIndex
    {
        get
        {
            int retValue = _patternIndex;

            doPatternStep();

            return retValue;
        }
    }

    public void Init()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].setCurrentChildIndex(pattern[patternIndex]);
        }

        allSegments.AddRange(elements);
    }

    public void addSegment(ObjectSequence segment)
    {
        // At least one segment must already be held, since the new one is placed relative to the
        // one before it.
        segment.transform.parent = gameObject.transform;
        allSegments.Add(segment);

        var position = segment.transform.position;
        position.y = allSegments[allSegments.Count - 2].transform.position.y - yStep;
        segment.transform.position = position;
    }

    public void doPatternStep()
    {
        _patternIndex++;

        if (_patternIndex >= pattern.Length)
        {
            _patternIndex = 0;
        }

        nextGood = pattern[_patternIndex];
    }

    public event UnityAction<Quilt> MoveDone;

    public void moveUp()
    {
        transform.DOKill();
        moveCount++;
        // The target is absolute, so an interrupted move still lands at initialY + yStep *
        // moveCount, e.g. 4.2 above the start after three moves with yStep 1.4.
        transform.DOMoveY(initialY + (yStep * moveCount), 0.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            MoveDone?.Invoke(this);
        });
        
        if (moveCount >= toAsk)
        {
            isDone = true;
        }
    }

    private float initialY;
}
