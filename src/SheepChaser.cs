/*
 * Runs the sheep-herding round: Start spawns a random number of white and black sheep at random
 * spawn points and listens for each one's trigger entries. A sheep touching its own fence stops
 * being scared and walks to that side's exit, while touching any other collider plays the bad
 * sound. When no sheep in the list is scared any more, the exit tween of the last sheep raises
 * levelDone with both counts, which the level manager uses to start the counting round.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using UnityEngine;
using UnityEngine.Events;

public class SheepChaser : MonoBehaviour
{
    public SheepChaserLevelManager mainScript;

    public ScaredSheep whiteSheepPrefab;
    public ScaredSheep blackSheepPrefab;

    public Transform [] sheepSpawnPoints;
    public Transform leftExitPoint;
    public Transform rightExitPoint;

    /// <summary>
    /// Both counts below are drawn from this randomizer, built with bounds 3 and 5, one draw each.
    /// </summary>
    public Randomizer sheepCount = Randomizer.CreateRandomizer<EduUtils.GameUtil.RandomizerRules.SemiRandom>(3,5,false);

    public int whiteSheepCount;
    public int blackSheepCount;

    private List<ScaredSheep> sheep = new List<ScaredSheep>();
    private Randomizer positionRandom;

    public event UnityAction<int, int> levelDone;
	// Use this for initialization
	void Start ()
    {
        positionRandom = new Randomizer(sheepSpawnPoints, false);

        whiteSheepCount = sheepCount.getRandom(false);
        blackSheepCount = sheepCount.getRandom(false);

        ScaredSheep tempSheep;
        Transform spawnPoint;

        for (int i = 0; i < whiteSheepCount; i++)
        {
            tempSheep = Instantiate(whiteSheepPrefab);
            // One randomizer serves both loops, so white and black sheep draw from a single shared
            // pool of spawn indices.
            spawnPoint = sheepSpawnPoints[positionRandom.getRandom(false)];
            
            tempSheep.transform.position = spawnPoint.position;
            tempSheep.transform.eulerAngles = spawnPoint.eulerAngles;

            tempSheep.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += sheepTriggerEneter;
            sheep.Add(tempSheep);
        }

        for (int i = 0; i < blackSheepCount; i++)
        {
            tempSheep = Instantiate(blackSheepPrefab);
            spawnPoint = sheepSpawnPoints[positionRandom.getRandom(false)];

            tempSheep.transform.position = spawnPoint.position;
            tempSheep.transform.eulerAngles = spawnPoint.eulerAngles;

            

            tempSheep.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += sheepTriggerEneter;
            sheep.Add(tempSheep);
        }
    }

    void sheepTriggerEneter(ColliderEventSystem eventTarget, Collider2D other)
    {
        string fenceName;
        Vector3 exitPoint;
        // Color is read from the sheep object's name: names starting with "white" go to the left
        // fence and all others go to the right.
        if (eventTarget.name.StartsWith("white"))
        {
            fenceName = "leftFenceEntrance";
            exitPoint = leftExitPoint.position;
        }
        else
        {
            fenceName = "rightFenceEntrance";
            exitPoint = rightExitPoint.position;
        }

        if (other.name == fenceName)
        {
            Debug.Log("good fence");
            mainScript.sManager.Play(mainScript.goodFXClip);

            // The sheep is cleared before the scan below, so the sheep that just entered already
            // counts as done.
            eventTarget.gameObject.GetComponent<ScaredSheep>().isScared = false;
            bool levelDone = true;
            foreach (ScaredSheep currentSheep in sheep)
            {
                if (currentSheep.isScared)
                {
                    levelDone = false;
                    break;
                }
            }

            if (!levelDone)
            {
                eventTarget.transform.DOMove(exitPoint, 2.0f, false).SetEase(Ease.Linear);
            }
            else
            {
                // Only the tween of the sheep that finished the set calls doneChase, once its
                // 2-second walk ends.
                eventTarget.transform.DOMove(exitPoint, 2.0f, false).SetEase(Ease.Linear).OnComplete(doneChase);
            }
        }
        else
        {
            Debug.Log("bad fence");
            mainScript.sManager.Play(mainScript.badFXClip);
        }
    }

    void doneChase()
    {
        Debug.Log("end level good");
        if (levelDone != null)
        {
            levelDone(whiteSheepCount, blackSheepCount);
        }
    }
}
