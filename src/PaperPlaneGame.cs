/*
 * Runs a flying round: the plane waits until the first click makes it non-kinematic and launches
 * it along the aiming arrow. From then on its horizontal speed is held at 11, and each later click
 * spends one collected lift arrow on an upward push. Falling below planeMinY forces a stronger
 * push and costs a life, and isBad limits this to one loss per dip. Reaching endX wins, and losing
 * the last life ends the round once the bad particle effect reports that it has finished.
 */
using DG.Tweening;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.Sound;
using UnityEngine;

public class PaperPlaneGame : MainGameScript
{
    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    /// <summary>
    /// Force passed to Geom.launchObj on the launch click.
    /// </summary>
    public float planeLaunchForce = 1000;
    /// <summary>
    /// Height below which the plane counts as fallen.
    /// </summary>
    public float planeMinY = -3.5f;
    /// <summary>
    /// Vertical force target for a click jump; a fall uses 1.25 times this value.
    /// </summary>
    public float jumpMaxForce = 15f;
    [ReadOnly] public bool done = false;

    public Transform progressBar;
    public ParticleSystemCleaner badEffectPrefab;
    
    public Rigidbody2D plane;
    public Transform arrow;
    public GameObject[] liftArrows;

    /// <summary>
    /// These x positions map to 0% and 100% progress, and reaching endX wins.
    /// </summary>
    public float startX;
    public float endX;

    private bool aiming = true;
    private bool isBad = false;

    //Sound variables
    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip badFXClip;
    SoundClip clickFXClip;
    
    void Start()
    {
        // Loading sounds
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        // Add Trigger Events
        this.plane.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += this.liftArrowHit;
    }

    private void liftArrowHit(ColliderEventSystem eventTarget, Collider2D other)
    {
        // Only triggers whose object name starts with "lift" count as pickups.
        if (other.name.StartsWith("lift"))
        {
            Debug.Log("Collect lift arrow");
            Destroy(other.gameObject);

            //Sound goes here
            sManager.Play(goodFXClip);

            // setLiftArrowCount clamps the count, so a pickup made while every arrow is already
            // lit changes nothing.
            setLiftArrowCount(getLiftArrowCount() + 1);
        }
    }

    void Update()
    {
        // done is set on both win and loss, and the plane's Rigidbody2D may already be destroyed
        // by then, so nothing below may run.
        if (done) return;

        // A percent of the way from startX to endX; the bar moves from -18.21 at 0% to 0 at 100%,
        // which wins.
        float progress = ((this.plane.transform.position.x - this.startX) * 100) / (this.endX - this.startX);
        this.progressBar.localPosition = new Vector3(-18.21f - -18.21f * (progress / 100f), 0, 0);

        if (this.progressBar.localPosition.x >= 0)
        {
            // Destroy receives the Rigidbody2D component, not its GameObject, so physics stops
            // acting on the plane but the plane stays in the scene.
            this.plane.isKinematic = true;
            this.done = true;
            this.plane.velocity = Vector2.zero;
            Destroy(this.plane);
            Debug.Log("end game good!");
            die(MainScriptDieType.Victory);
        }
        else if (aiming && Input.GetMouseButtonDown(0))
        {
            // Start game
            aiming = false;
            plane.isKinematic = false;
            // Launches from the arrow's position toward the position of its first child.
            Geom.launchObj(plane.gameObject, arrow.position, arrow.GetChild(0).position, planeLaunchForce);
        }
        else
        {
            // Still aiming and no click this frame.
            if (aiming) return;
            bool clickJump = false;
            if (Input.GetMouseButtonDown(0))
            {
                if (getLiftArrowCount() > 0)
                {
                    setLiftArrowCount(getLiftArrowCount() - 1);
                    addJump();
                    clickJump = true;
                }
            }

            //Fix velocity
            if(plane.velocity.x != 11)
            {

                // Whatever physics did since the last frame, x speed is reset to 11 here, so only
                // vertical motion varies.
                Vector2 velocity = plane.velocity;
                velocity.x = 11;
                plane.velocity = velocity;
            }

            // Game play
            if (plane.transform.position.y < planeMinY && !clickJump && !isBad)
            {
                // A click jump made in this same frame skips the penalty, and isBad blocks further
                // penalties until the plane climbs back above planeMinY.
                addJump(jumpMaxForce * 1.25f);
                isBad = true;

                Debug.Log("plane fallen, take lifes here!");
                //Sound effect here
                sManager.Play(badFXClip);
                
                ParticleSystemCleaner badEffect = Instantiate(this.badEffectPrefab, this.plane.transform.position, Quaternion.identity);

                if (lifeHUD.decreaseLifes() == 0)
                {
                    done = true;
                    // Only the Rigidbody2D is destroyed, and the end of the round waits for the
                    // effect's ParticleSystemDone event so the effect plays out first.
                    Destroy(plane);
                    
                    badEffect.ParticleSystemDone += badEffectDone;
                }
            }

            if (plane.transform.position.y > planeMinY && isBad)
            {
                isBad = false;
            }
        }
    }

    private void badEffectDone(ParticleSystemEvent target)
    {
        Debug.Log("END GAME BAD");
        die(MainScriptDieType.Dead);
    }

    /// <summary>
    /// Counts active arrows from index 0 and stops at the first inactive one, so [on, on, off, on]
    /// gives 2. This matches setLiftArrowCount, which always lights a leading run.
    /// </summary>
    private int getLiftArrowCount()
    {
        int count = 0;
        for (int i = 0; i < liftArrows.Length; i++)
        {
            if (liftArrows[i].activeSelf)
            {
                count++;
            }
            else
            {
                return count;
            }
        }
        return count;
    }

    private void setLiftArrowCount(int count)
    {
        // Clamps the count to 0..Length, then lights the first count arrows; with four arrows and
        // count 2 the result is [on, on, off, off].
        if (count < 0) count = 0;
        if (count > liftArrows.Length) count = liftArrows.Length;
        for (int i = 0; i < liftArrows.Length; i++)
        {
            if(i < count)
            {
                liftArrows[i].SetActive(true);
            }
            else
            {
                liftArrows[i].SetActive(false);
            }
        }
    }

    private void addJump(float overwrideForce = 0)
    {
        // Estimates the force that would produce the current vertical velocity in one physics
        // step. Example: velocity.y -0.1, fixedDeltaTime 0.02 and mass 1 give -5, so a target of
        // 15 adds 20. If the plane already rises fast enough that currForce reaches the target, no
        // force is added and no click sound plays.
        float currForce = this.plane.velocity.y / Time.fixedDeltaTime * plane.mass;
        float target = jumpMaxForce;

        //Overwrite force if set and is more than 0
        if(overwrideForce != 0)
        {
            target = overwrideForce;
        }

        if (target - currForce > 0)
        {
            sManager.Play(clickFXClip);
            plane.AddForce(new Vector2(0, target - currForce));
        }
    }
}
