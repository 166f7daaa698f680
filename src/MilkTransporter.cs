/*
 * Runs a driving game in which each click makes the car jump over obstacles. Update starts a jump
 * as an up-then-down pair of Y tweens and reopens clicks when the car lands. An obstacle trigger
 * pauses all tweens, shrinks the green health bar, and resumes after 2 seconds through
 * RestartMoving. RoadEnd settles the car and drives it to mapEndXCoord, and EndGame picks the
 * outcome from the bar's remaining width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;

public class MilkTransporter : EduUtils.Interface.MainGameScript
{
    public AudioClip jumpFX;
    public AudioClip badFX;
    public AudioClip goodFX;

    public ParticleSystemCleaner goodEffectPrefab;

    public GameObject[] obstacles;
    public GameObject car;
    public Animator carAnimator;

    public GameObject greenBar;

    public float carJumpYCoord = 1.6f;
    public float jumpTime = 1f;
    /// <summary>
    /// Subtracted from the green bar's x scale per hit: a scale below 0 ends the game BAD, and at
    /// least 0.5 at the road end gives GOOD.
    /// </summary>
    public float damage = 0.15f;
    public float mapEndXCoord = 11.44f;

    public bool canClick;

    float carStartingYCoord;

    EduUtils.Sound.SoundManager sManager;

    EduUtils.Sound.SoundClip jumpFXClip, badFXClip, goodFXClip;

    private void Start()
    {
        EduUtils.Sound.SoundManager.reset();
        sManager = EduUtils.Sound.SoundManager.getInstance();

        jumpFXClip = sManager.addSound(jumpFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        goodFXClip = sManager.addSound(goodFX, "SFX");


        foreach (GameObject obstacle in obstacles)
        {
            obstacle.GetOrAddComponent<ColliderEventSystem>().TriggerEntered += ObstacleHit;
        }

        // This starting height is the landing height for every jump and for RoadEnd.
        carStartingYCoord = car.transform.position.y;

        PutQ();
    }

    private void ObstacleHit(ColliderEventSystem trigger, Collider2D other)
    {
        canClick = false;
        DOTween.PauseAll();
        sManager.Play(badFXClip);

        carAnimator.Play("hit", 0);

        // Example: from a scale of 1, three hits at 0.15 leave 0.55, enough to win at the road
        // end, while seven leave -0.05 and end the game at once.
        greenBar.transform.localScale = new Vector3(greenBar.transform.localScale.x - damage, greenBar.transform.localScale.y, greenBar.transform.localScale.z);

        // Destroying the obstacle keeps its trigger from firing again.
        Destroy(trigger.gameObject);

        if(greenBar.transform.localScale.x < 0)
        {
            UnityEngine.Debug.Log("CAR DESTROYED");
            die((int)EduUtils.MainGameInfo.OutcomeType.BAD);
        }
        else
            Invoke("RestartMoving", 2);
    }

    private void RestartMoving()
    {
        DOTween.PlayAll();
        carAnimator.Play("cistern", 0);
        // A jump cut short by the hit opens clicks again when its descent has landed.
        canClick = !DOTween.IsTweening(car.transform);
    }

    private void PutQ()
    {
        canClick = true;
    }

    public void RoadEnd() //Called remotely from the map
    {
        DOTween.KillAll();
        canClick = false;
        Instantiate(goodEffectPrefab, Vector3.zero, Quaternion.identity);

        sManager.Play(goodFXClip);

        TimeCalculator yTCalc = new TimeCalculator(1f, 0.25f);
        // The descent time comes from yTCalc and the car's current height, and the horizontal
        // drive starts only after it.
        float timeY = yTCalc.calcTime(car.transform.position, new Vector3(car.transform.position.x, carStartingYCoord, car.transform.position.z));

        car.transform.DOMoveY(carStartingYCoord, timeY).SetEase(Ease.Linear);

        car.transform.DOMoveX(mapEndXCoord, 3).SetDelay(timeY).SetEase(Ease.Linear);

        // The wait covers the descent plus the 3 second drive.
        StartCoroutine(EndGame(timeY + 3));
    }

    private IEnumerator EndGame(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        canClick = false;

        if (greenBar.transform.localScale.x >= 0.5f)
        {
            UnityEngine.Debug.Log("END GAME GOOD");
            die((int)EduUtils.MainGameInfo.OutcomeType.GOOD);
        }
        else
        {
            UnityEngine.Debug.Log("END GAME BAD");
            die((int)EduUtils.MainGameInfo.OutcomeType.BAD);
        }
    }

    private void Update()
    {
        if(canClick)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Clicks close at once, so a jump cannot restart mid-air.
                canClick = false;
                sManager.Play(jumpFXClip);

                car.transform.DOMoveY(carJumpYCoord, jumpTime).SetEase(Ease.Linear);

                // The descent is delayed by jumpTime plus 0.08 s so it starts after the rise has
                // ended; only its completion reopens clicks.
                car.transform.DOMoveY(carStartingYCoord, jumpTime)
                    .SetEase(Ease.Linear)
                    .SetDelay(jumpTime + 0.08f)
                    .OnComplete(() =>
                    {
                        canClick = true;
                    });
            }
        }
    }
}
