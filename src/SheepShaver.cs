/*
 * Runs the shearing game: sheep keep running to a center point, and each arrival scatters a random
 * number of blobs onto target slots drawn through a SecondaryBlockRule randomizer. Clouds pass on
 * a random timer, and any object they touch whose name starts with "wool" is switched to its
 * second child, faded out and removed. Clicking a blob raises the progress bar while it still
 * shows its first child and otherwise costs a life. The game is won when the bar reaches its top
 * or lost when lives run out, each after the click effect finishes.
 */
using System;
using System.Collections;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class SheepShaver : MainGameScript
{
    public int toCollect = 30;
    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip shaveFX;
    public AudioClip rainFX;

    public Transform progressBar;

    public GameObject cloudPrefab;
    public GameObject sheepNormalPrefab;
    public GameObject sheepShavedPrefab;
    public ObjectSequence blobPrefab;

    public Transform spawnPoint;
    public Transform centerPoint;
    public Transform exitPoint;

    public NumberRange blobsToGenerate;
    public NumberRange cloudInterval;

    public Transform[] blobTargets;

    public float initialSheelpInterval;
    public float sheepInternvalStep;
    public float sheepIntervalMinimum;

    public float sheepRunToCenterSpeed;

    public float cloudSpeed;

    public ParticleSystemCleaner takeEffectPrefab;

    public bool canClick = true;


    private float sheepInterval;
    private float proggresbarIncreaseAmmount;

    private Randomizer blobCountRandom;
    private Randomizer targetRandom;
    private Randomizer cloudIntervalRandom;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip shaveFXClip;
    private SoundClip rainFXClip;

    private AudibleSound shaverSound;

    // Use this for initialization
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        shaveFXClip = sManager.addSound(shaveFX, "SFX");
        rainFXClip = sManager.addSound(rainFX, "SFX");


        // The bar climbs 15.47 units over toCollect good clicks; with 30 that is about 0.516 per
        // click.
        proggresbarIncreaseAmmount = 15.47f / toCollect;

        blobCountRandom = Randomizer.CreateRandomizer<EduUtils.GameUtil.RandomizerRules.SemiRandom>(blobsToGenerate, false);
        cloudIntervalRandom = Randomizer.CreateRandomizer<EduUtils.GameUtil.RandomizerRules.SemiRandom>(cloudInterval, false);
        sheepInterval = initialSheelpInterval;

        // addCloud reschedules itself, so this one call keeps clouds coming until CancelInvoke.
        Invoke("addCloud", cloudIntervalRandom.getRandom(false));

        // Indices drawn here select entries of blobTargets, and the rule records which slots hold
        // a live blob.
        targetRandom = Randomizer.CreateRandomizer<SecondaryBlockRule>((Array)blobTargets, false);

        addSheep();
    }

    void addCloud()
    {
        sManager.Play(rainFXClip);

        GameObject cloud = Instantiate(cloudPrefab);
        Vector3 targetPoint = cloud.transform.position;
        // The cloud crosses to the mirrored x position, for example from x = 12 to x = -12, with
        // cloudSpeed used as the tween's duration in seconds.
        targetPoint.x *= -1.0f;

        cloud.transform.DOMove(targetPoint, cloudSpeed,false).SetEase(Ease.Linear).OnComplete(() =>
            {
                Destroy(cloud);
            });
        cloud.AddComponent<ColliderEventSystem>().TriggerEntered += cloudEnter;
        Invoke("addCloud", cloudIntervalRandom.getRandom(false));
    }

    void cloudEnter(ColliderEventSystem eventTarget, Collider2D other)
    {
        if (other.name.StartsWith("wool"))
        {
            other.gameObject.GetComponent<ObjectSequence>().setCurrentChildIndex(1);
            other.gameObject.GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>().DOColor(new Color (1.0f, 1.0f, 1.0f, 0.0f), 4.0f).SetEase(Ease.Linear).OnComplete(() =>{
                badWoolDone(other.gameObject);
            });
        }

    }

    /// <summary>
    /// The slot is removed from the rule before the object is destroyed, so a later Reset no longer
    /// passes it to addBlock.
    /// </summary>
    void badWoolDone(GameObject badWool)
    {
        (targetRandom.randomRule as SecondaryBlockRule).removeSecondaryBlock(badWool.transform);
        Destroy(badWool);
    }
    
    void addSheep()
    {
        Debug.Log("add sheep");
        GameObject sheepNormal = Instantiate(sheepNormalPrefab);
        // The shaved sheep is created at the center right away but waits sheepRunToCenterSpeed
        // seconds, the time the normal sheep takes to arrive, before leaving for the exit.
        GameObject sheepShaved = Instantiate(sheepShavedPrefab, centerPoint.position, Quaternion.identity);

        sheepNormal.transform.position = spawnPoint.position;

        sheepNormal.transform.DOMove(centerPoint.position, sheepRunToCenterSpeed, false).SetEase(Ease.Linear).OnComplete(() =>
             {
                 sheepGotToCenter(sheepNormal);
             });

        sheepShaved.transform.DOMove(exitPoint.position, sheepRunToCenterSpeed, false).SetEase(Ease.Linear).SetDelay(sheepRunToCenterSpeed).OnComplete(() =>
        {
            sheepDone(sheepShaved);
        });

        // Each new sheep comes sooner: with an initial interval of 5 and a step of 0.5, the waits
        // are 4.5, then 4, and so on down to sheepIntervalMinimum. The first subtraction happens
        // before the first reschedule.
        sheepInterval -= sheepInternvalStep;

        if (sheepInterval < sheepIntervalMinimum)
        {
            sheepInterval = sheepIntervalMinimum;
        }
        Invoke("addSheep", sheepInterval);
    }

    void sheepGotToCenter(GameObject sheepNormal)
    {
        Destroy(sheepNormal);
        StartCoroutine(ShaverSound());

        // The number of blobs is drawn once for this sheep.
        for (int i = 0, blobCount = blobCountRandom.getRandom(false); i < blobCount; i++)
        {
            // When the rule has no numbers left, it is reset, which passes every slot still
            // holding a blob to addBlock again. If numbers are still exhausted after that, the
            // remaining blobs for this sheep are skipped.
            if (targetRandom.randomRule.hasNumbersLeft() == false)
            {
                (targetRandom.randomRule as SecondaryBlockRule).Reset();
            }

            if (targetRandom.randomRule.hasNumbersLeft() == false)
                return;
       
            
            ObjectSequence blob = Instantiate(blobPrefab, Vector3.zero, Quaternion.identity);
            int targetToSpawn = targetRandom.getRandom(false);
            (targetRandom.randomRule as SecondaryBlockRule).addSecondaryBlock(targetToSpawn, blob.transform);
            // The slot was recorded with its blob just above, so later clicks, cloud fades and
            // resets can find and free it.
            blob.transform.DOMove(blobTargets[targetToSpawn].position, 0.5f, false).SetEase(Ease.Linear);
            blob.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += blobClick;

        
        }
    }

    IEnumerator ShaverSound()
    {
        shaverSound = sManager.Play(shaveFXClip);
        yield return new WaitForSeconds(0.5f);
        shaverSound.Stop();
    }

    void blobClick(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.Up && canClick == true)
        {
            ParticleSystemCleaner effect = Instantiate(takeEffectPrefab, target.transform.position, Quaternion.identity);
            // A blob is good only while it shows child 0; index 1, which cloudEnter sets on wool
            // objects, makes a click on it bad.
            if (target.CurrentChildIndex == 0)
            {
                Debug.Log("Good click");
                sManager.Play(goodFXClip);

                float newBarY = progressBar.position.y + proggresbarIncreaseAmmount;
                // -5.1 is the bar's top position, and the clamp keeps the bar from moving past it.
                if (newBarY > -5.1f)
                {
                    newBarY = -5.1f;
                }
                progressBar.position = new Vector3(progressBar.position.x, newBarY, 0.0f);
            }
            else
            {
                Debug.Log("Bad click");
                sManager.Play(badFXClip);
                if (lifeHUD.decreaseLifes() == 0)
                {
                    canClick = false;
                    // The ending waits for the click effect's ParticleSystemDone, so the effect
                    // plays out first.
                    effect.ParticleSystemDone += badEnd;
                }
            }
            (targetRandom.randomRule as SecondaryBlockRule).removeSecondaryBlock(target.transform);
            Destroy(target.gameObject);
            if (progressBar.position.y >= -5.1f)
            {
                canClick = false;
                effect.ParticleSystemDone += goodEnd;
            }
        }
    }

    void badEnd(ParticleSystemEvent target)
    {
        Debug.Log("END GAME BAD");
        canClick = false;
        die(MainScriptDieType.Dead);
    }

    void goodEnd(ParticleSystemEvent target)
    {
        // Stops the pending cloud and sheep invokes and pauses every tween, so nothing keeps
        // moving behind the victory.
        CancelInvoke();
        DOTween.PauseAll();
        Debug.Log("End game good!");
        canClick = false;
        die(MainScriptDieType.Victory);
    }

    void sheepDone(GameObject sheep)
    {
        Destroy(sheep);
    }
}
