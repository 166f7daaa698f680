/*
 * Runs one sorting level made of parallel lanes: lane i uses spawnPoints[i], targetPoints[i],
 * levers[i], doors[i], bars[i] and the entries at the same index in the other per-lane arrays. A
 * coroutine per lane keeps spawning items that slide toward the lane's target, and an item that
 * enters a trigger becomes lastItemAtDoor. A lever click opens that lane's door, pauses the lane
 * and throws that item into the can. Good items raise the lane's collected count and bad ones
 * lower it. When every lane reaches toCollectPerCan, LevelDone fires, but if the clock hand
 * finishes its turn first the game is lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using EduUtils.Interface;
using EduUtils.Common;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.Sound;
using UnityEngine;
using UnityEngine.Events;

public class RecycleLevel : MainGameScript
{
    /// <summary>
    /// Supplies the shared sound manager and clips, plus currentLevel, which gates whether the
    /// bifas are shown.
    /// </summary>
    public RecycleLevelManager mainScript;

    public ObjectSequence itemPrefab;
    public Transform[] spawnPoints;
    public Transform[] targetPoints;
    public ParticleSystem[] correctEffects;
    public ParticleSystem[] throwOuttEffects;
    public GameObject[] cats;
    public GameObject[] levers;
    public Transform[] doors;
    public GameObject[] doorColliders;
    public bool canClick = true;
    public Transform[] bars;
    public Transform[] trashFlyTarget;
    public GameObject[] bifas;

    /// <summary>
    /// Compared with each procRandom draw to choose between goodRandom and badRandom.
    /// </summary>
    public float itemProc = 20;
    /// <summary>
    /// Used as the DOMove duration in seconds, not as a speed.
    /// </summary>
    public float itemMoveSpeed = 10f;
    /// <summary>
    /// Child indices up to this value count as good in leverClick and recycleDone.
    /// </summary>
    public int lastGoodItemIndex = 1;

    /// <summary>
    /// Lever angle for each lane while it is clicked.
    /// </summary>
    public float[] rotateTo;
    /// <summary>
    /// Seconds for the clock hand's full turn; when the turn ends, the level is lost.
    /// </summary>
    public float timeLimit = 10f;
    public float itemInterval = 1f;
    public Transform clockHand;

    public int toCollectPerCan = 6;
    private int[] collected;
    /// <summary>
    /// For each lane, the last item to enter a trigger, which is the item a lever click throws;
    /// null when there is none.
    /// </summary>
    private ObjectSequence[] lastItemAtDoor;

    Randomizer procRandom;
    Randomizer goodRandom;
    Randomizer badRandom;

    /// <summary>
    /// Destroyed items stay in currentItems, which is why leverClick checks them for null, while
    /// finished tweens are removed from moveTweens by itemDone and leverClick.
    /// </summary>
    List<List<GameObject>> currentItems = new List<List<GameObject>>();
    List<List<Tweener>> moveTweens = new List<List<Tweener>>();

    public event UnityAction LevelDone;

    // Start is called before the first frame update
    void Start()
    {
        procRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(1, 100, false);
        // goodRandom starts at 0 and badRandom starts just past lastGoodItemIndex, so the two
        // pools do not share an index.
        goodRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(0, lastGoodItemIndex, false);
        badRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(lastGoodItemIndex + 1, 14, false);

        // These arrays are sized by levers, while the lane lists below are sized by spawnPoints;
        // leverClick indexes both with the lever index, so the two arrays must be the same length.
        lastItemAtDoor = new ObjectSequence[levers.Length];
        collected = new int[levers.Length];

        //Add level lever events
        foreach (GameObject lever in levers)
        {
            lever.AddComponent<MouseEventSystem>().MouseEvent += this.leverClick;
        }

        //Initialize move lists
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            currentItems.Add(new List<GameObject>());
            moveTweens.Add(new List<Tweener>());
            //Start spawn routines for each spawn point
            StartCoroutine(addItem(i));
        }

        renderCollected();

        clockHand.eulerAngles = Vector3.zero;
        // LocalAxisAdd adds -360 degrees, one full turn, over timeLimit seconds.
        clockHand.DORotate(new Vector3(0, 0, -360), timeLimit, RotateMode.LocalAxisAdd)
            .SetEase(Ease.Linear).OnComplete(() => {
            timeDone();
        });
    }

    private void timeDone()
    {
        // Kills every tween without completing it, so no pending item or lever callback runs after
        // the loss.
        DOTween.KillAll(false);
        canClick = false;
        base.die(MainScriptDieType.Dead);
    }

    private void renderCollected()
    {
        // Clamps the stored counts themselves, so throwing a bad item at 0 leaves 0 rather than
        // -1. Each bar's x scale is the filled fraction; for example, 3 of 6 gives 0.5.
        for (int i = 0; i < collected.Length; i++)
        {
            if (collected[i] > toCollectPerCan)
            {
                collected[i] = toCollectPerCan;
            }

            if (collected[i] < 0)
            {
                collected[i] = 0;
            }

            Vector3 scale = new Vector3((float)collected[i] / toCollectPerCan, 1f, 1f);
            if (scale.x > 1)
            {
                scale.x = 1;
            }
            bars[i].localScale = scale;
        }
    }

    IEnumerator addItem(int index)
    {
        canClick = false;
        Transform spawn = this.spawnPoints[index];
        Transform target = this.targetPoints[index];

        // procRandom yields 1..100, so itemProc is roughly the percent chance of drawing a good
        // item; at 20, about one item in five comes from the 0..lastGoodItemIndex range.
        Randomizer rnd = procRandom.getRandom(false) < itemProc ? goodRandom : badRandom;

        ObjectSequence item = Instantiate<ObjectSequence>(this.itemPrefab, spawn.transform.position, Quaternion.identity);
        item.setCurrentChildIndex(rnd.getRandom(false));

        item.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += this.triggerEnter;
        
        item.transform.parent = gameObject.transform;

        //Move scripts
        Tweener moveTween = item.transform.DOMove(target.position, itemMoveSpeed, false).SetEase(Ease.Linear);
        moveTweens[index].Add(moveTween);
        // On completion the item is destroyed at the end of its path and this tween is removed
        // from the lane's list.
        moveTween.OnComplete(
            () => { this.itemDone(item, moveTween, index); }
            );

        currentItems[index].Add(item.gameObject);

        //Wait for next spawn
        canClick = true;
        yield return new WaitForSeconds(itemInterval);
        // After itemInterval, the loop also waits until the last item is 3.55 units from the spawn
        // point and clicks are allowed again. This keeps a new item from starting on top of the
        // previous one and holds spawning during a lever action.
        while (Vector3.Distance(item.transform.position, spawn.position) < 3.55f || !canClick)
        {
            yield return new WaitForEndOfFrame();
        }

        // Each call schedules the next one, giving an endless spawn chain per lane until
        // StopAllCoroutines runs.
        StartCoroutine(addItem(index));
    }

    private void triggerEnter(ColliderEventSystem eventTarget, Collider2D other)
    {
        //Current item index
        int index = -1;
        // The item's lane is found by searching every lane's list for it.
        for (int i = 0; i < currentItems.Count; i++)
        {
            if (currentItems[i].Contains(eventTarget.gameObject))
            {
                index = i;
            }
        }

        if (index == -1)
        {
            UnityEngine.Debug.LogWarning("Didnt find current item"); return;
        }

        // Any trigger the item enters overwrites this slot, so the newest item to reach a trigger
        // is the one the lever throws.
        lastItemAtDoor[index] = eventTarget.gameObject.GetComponent<ObjectSequence>();
    }

    private void itemDone(ObjectSequence item, Tweener currentTween, int arrayIndex)
    {
        // The item stays in currentItems; only its tween is dropped.
        Destroy(item.gameObject);

        // Delete tween from list 
        moveTweens[arrayIndex].Remove(currentTween);
    }

    private void leverClick(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.MouseClicked || !canClick) return;

        int leverIndex = Array.IndexOf(levers, target);

        // A lane that is already full ignores further clicks.
        if(collected[leverIndex] >= toCollectPerCan)
        {
            return;
        }

        // Cleared here and restored in closeDoor once the lever's return rotation ends.
        canClick = false;
        mainScript.sManager.Play(mainScript.clickFXClip);

        target.transform.DORotate(new Vector3(0, 0, rotateTo[leverIndex]), 0.2f).SetEase(Ease.Linear);
        // The return starts after 0.8 s and lasts 0.2 s, so the door stays open for about one
        // second before closeDoor runs.
        target.transform.DORotate(new Vector3(0, 0, 0), 0.2f).SetDelay(0.8f).SetEase(Ease.Linear).OnComplete(() => { closeDoor(leverIndex); });

        changeDoor(leverIndex, 1);
        // The lane is paused both through its tween list and through each item's transform, and
        // closeDoor resumes it through the list.
        foreach (Tweener tween in moveTweens[leverIndex])
        {
            tween.Pause();
        }
        foreach (GameObject item in currentItems[leverIndex])
        {
            if (item != null)
            {
                item.transform.DOPause();
            }
        }

        if (lastItemAtDoor[leverIndex] != null)
        {
            // The item's move tween is looked up by target and removed from the lane list before
            // DOKill, so closeDoor does not try to resume a killed tween.
            moveTweens[leverIndex].Remove(DOTween.TweensByTarget(lastItemAtDoor[leverIndex].transform, false)[0] as Tweener);
            lastItemAtDoor[leverIndex].transform.DOKill(false);
            lastItemAtDoor[leverIndex].transform.DOMove(trashFlyTarget[leverIndex].position, 0.5f).SetEase(Ease.Linear);
            // The closure reads lastItemAtDoor[leverIndex] when the scale finishes, so that slot must
            // still hold this item until recycleDone clears it.
            lastItemAtDoor[leverIndex].transform.DOScale(Vector3.zero, 0.5f).OnComplete(() => { recycleDone(lastItemAtDoor[leverIndex], leverIndex); });

            // The effects play at click time, but scoring waits for recycleDone.
            if (lastItemAtDoor[leverIndex].CurrentChildIndex <= lastGoodItemIndex)
            {
                correctEffects[leverIndex].Play();
            }
            else
            {
                throwOuttEffects[leverIndex].Play();
                // The cat stays on until recycleDone handles the bad item.
                cats[leverIndex].SetActive(true);
            }
        }
    }

    private void recycleDone(ObjectSequence item, int leverIndex)
    {
        lastItemAtDoor[leverIndex] = null;
        // Its move tween was killed, so itemDone never runs for a thrown item.
        Destroy(item.gameObject);

        // Destroy takes effect at the end of the frame, so the item can still be read here.
        if (item.CurrentChildIndex <= lastGoodItemIndex)
        {
            UnityEngine.Debug.Log("Good fall");
            //Play good sound fx here
            mainScript.sManager.Play(mainScript.goodFXClip);
            collected[leverIndex]++;
            // bifas appear only when mainScript.currentLevel is above 0, that is, from the second
            // level on.
            if (collected[leverIndex] >= toCollectPerCan && mainScript.currentLevel > 0)
            {
                bifas[leverIndex].SetActive(true);
            }
        }
        else
        {
            // The count can drop below 0 here, and renderCollected clamps it back.
            collected[leverIndex]--;
            cats[leverIndex].SetActive(false);
            UnityEngine.Debug.Log("Bad fall");
            mainScript.sManager.Play(mainScript.badFXClip);
        }
        
        renderCollected();
    }

    private void closeDoor(int leverIndex)
    {
        changeDoor(leverIndex, 0);

        // The level is complete only when every lane has reached toCollectPerCan.
        bool isGameDone = true;
        foreach (int count in collected)
        {
            if (count < toCollectPerCan)
            {
                isGameDone = false;
            }
        }

        if (isGameDone)
        {
            UnityEngine.Debug.Log("Level done!");
            canClick = false;
            // Stops every lane's spawn chain, and KillAll also stops the clock hand tween, so
            // timeDone cannot fire afterwards.
            StopAllCoroutines();
            DOTween.KillAll();

            if (LevelDone != null)
            {
                LevelDone();
            }
        }
        else
        {
            foreach (Tweener tween in moveTweens[leverIndex])
            {
                tween.Play();
            }
            canClick = true;
        }
    }

    /// <summary>
    /// State 0 is used for closed and 1 for open, and every ObjectSequence under the door switches
    /// together.
    /// </summary>
    private void changeDoor(int doorIndex, int state)
    {
        foreach (ObjectSequence doorPart in doors[doorIndex].GetComponentsInChildren<ObjectSequence>())
        {
            doorPart.setCurrentChildIndex(state);
        }
    }
}
