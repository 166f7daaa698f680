/*
 * Runs the truck-loading stage: logs of a random type spawn every logInterval seconds and slide to
 * logTarget. The first to arrive there becomes currentLog. Clicking the truck or sign whose index
 * equals that log's child index loads it; a full truck drives off and its type stops spawning. A
 * log arriving while another still waits destroys both, and that costs a life, as a wrong click
 * does. The stage raises LevelDone once four trucks are done.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Events;
using EduUtils.Visual;
using DG.Tweening;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using UnityEngine.Events;

public class WoodLoader : MonoBehaviour {

    public QualefenLevelManager mainScript;

    public GameObject goodEffectPrefab;
    public GameObject badEffectPrefab;

    public Animator[] animators;
    public GameObject[] trucks;
    public GameObject[] signs;

    /// <summary>
    /// The truck and sign at the same array position share an index, so clicking either one answers
    /// the same way.
    /// </summary>
    public Dictionary<GameObject, int> truckIndexes = new Dictionary<GameObject, int>();
    public Dictionary<GameObject, int> signIndexes = new Dictionary<GameObject, int>();
    /// <summary>
    /// Indexes of trucks that are full and gone; addLog never spawns these types.
    /// </summary>
    private List<int> blockedIndexes = new List<int>();

    public Transform logSpawn;
    public Transform logTarget;
    public ObjectSequence logPrefab;
    public float logInterval;
    public float logSpeed;

    private ObjectSequence currentLog;
    public bool canClick = true;
    private Randomizer logTypeRandom;

    public event UnityAction LevelDone;

    // Use this for initialization
    void Start () {
        for (int i = 0; i < trucks.Length; i++ )
        {
            GameObject sign = signs[i];
            GameObject truck = trucks[i];
            truckIndexes[truck] = i;
            signIndexes[sign] = i;

            sign.AddComponent<MouseEventSystem>().MouseEvent += targetClick;
            truck.AddComponent<MouseEventSystem>().MouseEvent += targetClick;
        }

        logTypeRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(logPrefab.children);
        addLog();
    }

    private void targetClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.UP_INSIDE && canClick && null != currentLog)
        {
            // Any object whose name doesn't start with "truck" is looked up as a sign.
            Dictionary<GameObject, int> currentDictionary = target.name.StartsWith("truck") ? truckIndexes : signIndexes;
            
            if (currentDictionary[target] == currentLog.CurrentChildIndex)
            {
                Debug.Log("good click!");

                mainScript.sManager.Play(mainScript.loadTruckFXClip);

                // Unity's overloaded null comparison makes currentLog read as null once the
                // destroyed log is gone, which frees the slot for the next arrival.
                Destroy(currentLog.gameObject);

                addWoodToTruck(currentDictionary[target]);
            }
            else
            {
                Debug.Log("bad click, play sound... destroy here?");
                mainScript.sManager.Play(mainScript.badFXClip);

                // The log stays waiting after a wrong click, so the player can still try again.
                if (mainScript.lifeHUD.decreaseLifes() == 0) // Bad click, no lives left
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;
                    // Stops the pending addLog call so no more logs spawn after the loss.
                    CancelInvoke();
                    mainScript.EndGameBad();
                }
            }
        }
    }

    private void addWoodToTruck(int truckIndex)
    {
        Transform truck = trucks[truckIndex].transform;
        bool done = false;

        // Shows the first inactive child among those named "1" to "5"; e.g. with 1–3 showing,
        // child 4 appears and the truck is not yet full.
        for(int i = 1; i <= 5; i++)
        {
            GameObject placeholder = truck.Find(i.ToString()).gameObject;
            if (!placeholder.activeSelf)
            {
                Instantiate(goodEffectPrefab, placeholder.transform.position, Quaternion.identity);

                placeholder.SetActive(true);

                if (i == 5)
                    done = true;

                break;
            }
        }

        if (done)
        {
            mainScript.sManager.Play(mainScript.goodFXClip);

            // Blocked before the truck leaves, so the next addLog already skips this type.
            blockedIndexes.Add(truckIndex);
            animators[truckIndex].enabled = true; // Start wheel animation
            truck.DOMoveX(13.93f, 0.8f).SetEase(Ease.Linear).SetDelay(0.4f).OnComplete(() => {
                truckDone(truck.gameObject);
            });
        }
    }

    // Hide the truck once it has driven away
    void truckDone(GameObject truck)
    {
        truck.SetActive(false);
    }

    void addLog()
    {
        // The stage ends on the spawn tick after the fourth truck fills, and no further addLog is
        // scheduled.
        if(blockedIndexes.Count == 4)
        {
            Debug.Log("end level good");
            LevelDone();
            return;
        }

        ObjectSequence log = Instantiate(logPrefab, logSpawn.position, logSpawn.rotation);

        int logType = logTypeRandom.getRandom();
        // Rerolls until the type belongs to a truck that is still present.
        while (blockedIndexes.Contains(logType))
        {
            logType = logTypeRandom.getRandom();
        }
        log.setCurrentChildIndex(logType);

        log.transform.DOMove(logTarget.position, logSpeed).SetEase(Ease.Linear).OnComplete(() => {
            logDone(log);
        });

        Invoke("addLog", logInterval);
    }

    private void logDone(ObjectSequence log)
    {
        if(null != currentLog)
        {
            Debug.Log("Not cleared, take life!");
            mainScript.sManager.Play(mainScript.destroyFXClip);

            Instantiate(badEffectPrefab, log.transform.position, Quaternion.identity);
            Destroy(log.gameObject);
            Destroy(currentLog.gameObject);

            if (mainScript.lifeHUD.decreaseLifes() == 0) // No lives left
            {
                Debug.Log("END GAME BAD");
                canClick = false;
                CancelInvoke();
                mainScript.EndGameBad();
            }
        }
        else
        {
            currentLog = log;
        }
    }
}
