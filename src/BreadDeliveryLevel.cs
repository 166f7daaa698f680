/*
 * Runs one bread-delivery round. It asks by voice for a randomly chosen house, waits three
 * seconds, then accepts clicks on houses and other objects. A correct house plays the shared
 * CAR_TWEEN with a looping move sound. When the car's trigger meets the collider named like the
 * target, the car stops and a particle effect plays. The effect's end either asks the next
 * question or raises LevelDone once toAsk questions have been asked. Wrong clicks cost a life from
 * the manager's LifeHUD, which also supplies every sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.Sound;
using EduUtils.GameUtil;

public class BreadDeliveryLevel : EduUtils.Interface.MainGameScript
{
    public int toAsk = 6;

    public DeliveryLevelManager mainScript;
    public ParticleSystemCleaner goodEffectPrefab;
    public GameObject car;
    public ObjectSequence[] houses;
    public GameObject[] otherObjects;
    public GameObject relistenButton;
    public int asked = 0;

    private Randomizer qRandom;
    private int correctIndex;
    /// <summary>
    /// Objects already clicked in the current question, so each costs at most one life or one good
    /// response; putQ replaces the list for each question.
    /// </summary>
    private List<GameObject> badClicks;

    private AudibleSound moveSound = null;
    private AudibleSound houseToFindSound = null;

    public bool canClick = false;

    public event UnityAction LevelDone;


    // Use this for initialization
    void Start()
    {
        // Rewinds the first tween registered as CAR_TWEEN to its start and holds it there until a
        // correct click plays it.
        DOTween.TweensById ("CAR_TWEEN", false) [0].fullPosition = 0;
        DOTween.Pause ("CAR_TWEEN");

        foreach (ObjectSequence house in houses)
        {
            house.gameObject.AddComponent<MouseEventSystem>().MouseEvent += houseClick;
            house.CurrentChildChanged += houseChanged;
        }

        foreach (GameObject otherObject in otherObjects)
        {
            otherObject.AddComponent<MouseEventSystem>().MouseEvent += otherObjectClick;
        }

        car.AddComponent<ColliderEventSystem>().TriggerEntered += carTriggerEnter;
        qRandom = new Randomizer(houses);

        relistenButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += RelistenButtonClicked;

        // Start 1st question
        putQ();
    }

    // Allow relisten only during question!
    void RelistenButtonClicked(GameObject target, MouseEventType type)
    {
        // Reacts only to a press released over the button, and only while clicks are open: after
        // the three-second wait and before a correct answer.
        if (type != MouseEventType.UP_INSIDE)
            return;
        if (!canClick)
            return;

        if (null != houseToFindSound)
        {
            // Replay only when the question sound is not playing right now
            if (false == houseToFindSound.isPlaying)
                houseToFindSound.Play();
            return;
        }

        // No question sound yet, so start it
        houseToFindSound = mainScript.sManager.Play(mainScript.speechFXClip[correctIndex-1]);
    }

    private void carTriggerEnter(ColliderEventSystem eventTarget, Collider2D other)
    {
        // The car's path can touch other colliders; only the one whose name equals the asked
        // number stops it, e.g. "3" for correctIndex 3.
        if (other.name == correctIndex.ToString())
        {
            DOTween.Pause ("CAR_TWEEN");
            if (moveSound != null)
            {
                moveSound.Stop ();
                moveSound = null;
            }

            Object.Instantiate(goodEffectPrefab, other.transform.position, Quaternion.identity).ParticleSystemDone += pSystemDone;
        }
    }

    private void pSystemDone(ParticleSystemEvent target)
    {
        // putQ has already incremented asked, so with toAsk 6 the effect after the sixth question
        // sees asked 6 and ends the round.
        if (asked < toAsk)
        {
            putQ ();
        } 
        else 
        {
            Debug.Log("level done!");
            if (LevelDone != null)
            {
                LevelDone();
            }
        }
    }

    private void houseChanged(ObjectSequence house, uint index)
    {
        // Adds a handler only if none exists, so repeated child changes never subscribe houseClick
        // twice.
        if (null == house.gameObject.GetComponent<MouseEventSystem>())
            house.gameObject.AddComponent<MouseEventSystem>().MouseEvent += houseClick;
    }

    private void otherObjectClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.UP_INSIDE && canClick && !badClicks.Contains(target))
        {
            badClicks.Add(target);
            Debug.Log("Bad click!");

            mainScript.sManager.Play(mainScript.badFXClip);

            if (mainScript.lifeHUD.decreaseLifes() == 0) // Bad click, no lives left
            {
                Debug.Log("END GAME BAD");
                canClick = false;
                die (0);
            }
        }
    }

    private void houseClick(GameObject targetGameObject, MouseEventType type)
    {
        if (type == MouseEventType.UP_INSIDE && canClick && !badClicks.Contains(targetGameObject))
        {
            if (targetGameObject.GetComponent<ObjectSequence>().name == correctIndex.ToString())
            {
                // The correct house also goes into badClicks, so a second click on it while the
                // car drives is ignored.
                badClicks.Add(targetGameObject);
                Debug.Log("Good click!");

                mainScript.sManager.Play(mainScript.goodFXClip);
                moveSound = mainScript.sManager.Play(mainScript.moveFXClip);
                moveSound.loop = true;
                DOTween.Play("CAR_TWEEN");
                // Clicks stay closed while the car drives and reopen only through the next putQ's
                // delayed CanClick.
                canClick = false;
            }
            else
            {
                badClicks.Add(targetGameObject);
                Debug.Log("Bad click!");

                mainScript.sManager.Play(mainScript.badFXClip);

                if (mainScript.lifeHUD.decreaseLifes() == 0) // Bad click, no lives left
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;
                    die (0);
                }
            }
        }
    }

    private void putQ()
    {
        badClicks = new List<GameObject>();
        // Example: if the randomizer returns 0 and houses[0] is named "4", correctIndex is 4 and
        // speechFXClip[3] plays, so house names must be integers from 1 up to the clip count.
        correctIndex = int.Parse(houses[qRandom.getRandom()].name);
        Debug.Log("Asking for:" + correctIndex.ToString() + ", play sound here, only allow click after question sound play is done");

        houseToFindSound = mainScript.sManager.Play(mainScript.speechFXClip[correctIndex-1]);

        // Called by name, so renaming CanClick leaves clicks closed without any compile error.
        Invoke("CanClick", 3);

        asked++;
    }

    // Basically allow house click after 3 seconds
    void CanClick()
    {
        canClick = true;
    }
}
