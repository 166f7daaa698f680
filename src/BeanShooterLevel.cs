using EduUtils.Events;
using EduUtils.Visual;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

public class BeanShooterLevel : MonoBehaviour
{

    /// <summary>
    /// Association to parent script
    /// </summary>
    public BeanLevelManager mainScript;
    /// <summary>
    /// Beans that the user can shoot
    /// </summary>
    public Rigidbody2D[] beans;
    /// <summary>
    /// Prefab used for easier setting of shooting arrow params
    /// </summary>
    public ArrowAndBar arrowBarPrefab;
    /// <summary>
    /// Effect that renders on good finish
    /// </summary>
    public ParticleSystem goodEffect;
    /// <summary>
    /// Event called when level is done
    /// </summary>
    public event UnityAction BeanLevelDone;

    /// <summary>
    /// Current shoot parameters setter object
    /// </summary>
    private ArrowAndBar currentShootParams;
    /// <summary>
    /// Current bean object that is being shot
    /// </summary>
    private GameObject currentBean;
    /// <summary>
    /// Is the bean face showing a hit with slaght delay
    /// same effect to make it look like the bean is staring
    /// at the shooting direction
    /// </summary>
    private bool isBeanFaceHit = false;

    /// <summary>
    /// Listerner asociation
    /// </summary>
    void Start()
    {
        foreach(Rigidbody2D b in beans)
        {
            b.gameObject.AddComponent<MouseEventSystem>().MouseEvent += beanClick;
            b.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += beanTriggerEnter;
            // Both handlers sit on the same ColliderEventSystem: triggers are checked for the
            // goal, and solid hits change the face.
            b.gameObject.GetComponent<ColliderEventSystem>().ColliderEntered += beanColliderEnter;
        }
    }

    /// <summary>
    /// Update loop is used to check when to quit flyby shooting effect and
    /// complete the interaction loop
    /// </summary>
    void Update()
    {
        // This local variable hides the field of the same name; the field is only changed at the
        // end of Update.
        bool canClick = true;
        foreach (Rigidbody2D b in beans)
        {
            // If one bean can still move us its not time to enabled it again
            if (!b.IsSleeping() && b.gameObject.activeSelf)
            {
                // Extra check for velocity, based on trial that the moving beans sometimes
                // stop without waking the collider
                if (b.velocity.magnitude > 0)
                {
                    // A bean slower than 0.1 is stopped and counts as at rest; the check goes on
                    // with the next bean.
                    if(b.velocity.magnitude < 0.1f)
                    {
                        canClick = true;
                        b.velocity = Vector2.zero;
                        continue;
                    }
                }
                // This means that there is still a bean moving
                canClick = false;
                break;
            }
            // Only set to faces when the bean is not moving
            else if (!isBeanFaceHit && currentShootParams == null)
            {
                ObjectSequence sq = b.gameObject.GetComponent<ObjectSequence>();
                // A bean at rest goes back to face 0, but only when no hit animation is running
                // and no aim is in progress.
                if (sq.CurrentChildIndex != 0)
                {
                    sq.setCurrentChildIndex(0);
                }
            }
        }
        // Reable click deactivate
        if (canClick && !this.canClick && currentShootParams == null)
            this.canClick = true;
    }

    /// <summary>
    /// Bean object hits another object
    /// </summary>
    /// <param name="eventTarget">Current object (bean)</param>
    /// <param name="other">Object collided with</param>
    private void beanColliderEnter(ColliderEventSystem eventTarget, Collider2D other)
    {
        StartCoroutine(BeanFaceChange(eventTarget.gameObject));
    }

    /// <summary>
    /// Bean trigger hit
    /// </summary>
    /// <param name="eventTarget">Current object (bean)</param>
    /// <param name="other">Object collided with</param>
    private void beanTriggerEnter(ColliderEventSystem eventTarget, Collider2D other)
    {
        // A bean counts as scored when it enters the trigger called "Bottom"; it is hidden and no
        // longer takes part.
        if(other.name == "Bottom")
        {
            eventTarget.gameObject.SetActive(false);
            goodEffect.Play();
            mainScript.sManager.Play(mainScript.goodFXClip);
            checkLevelDone();
        }
    }

    /// <summary>
    /// Coroutine that changes bean sprite after small delay
    /// </summary>
    /// <param name="bean">Beacn game object</param>
    /// <returns></returns>
    System.Collections.IEnumerator BeanFaceChange(GameObject bean)
    {
        isBeanFaceHit = true;
        ObjectSequence beanSpriteSequence = bean.GetComponent<ObjectSequence>();
        // Face 3 is shown for 0.2 seconds and then face 2; the flag stops Update from resetting
        // the face while this runs.
        beanSpriteSequence.setCurrentChildIndex(3);
        yield return new WaitForSeconds(0.2f);
        beanSpriteSequence.setCurrentChildIndex(2);
        isBeanFaceHit = false;
    }

    /// <summary>
    /// Check if all beans are collected
    /// </summary>
    private void checkLevelDone()
    {
        bool allDone = true;
        foreach (Rigidbody2D b in beans)
            if (b.gameObject.activeSelf)
            {
                allDone = false;
                break;
            }
        if (allDone && BeanLevelDone != null)
            BeanLevelDone();
    }

    /// <summary>
    /// User clicks on a bean
    /// </summary>
    /// <param name="target">Current object</param>
    /// <param name="type">Mouse event type</param>
    private void beanClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick) {
            canClick = false;
            target.GetComponent<ObjectSequence>().setCurrentChildIndex(1);
            // The aim prefab appears at the bean, and clicks stay blocked until it reports a
            // result.
            currentShootParams = Instantiate(arrowBarPrefab, target.transform.position, new Quaternion());
            currentShootParams.SpeedAndDirectionDone += shotParamatersDefinded;
            currentBean = target;
        }
    }


    /// <summary>
    /// Max force used for scaling of the shooting force
    /// </summary>
    public float maxForce = 50;
    /// <summary>
    /// Stop interactions when shooting
    /// </summary>
    [ReadOnly]
    public bool canClick = true;

    /// <summary>
    /// Called when shooting params from the ArrowAndBar are defined
    /// </summary>
    /// <param name="forceScale">Speed scale</param>
    /// <param name="arrowHead">Shooting arrow head (for direction)</param>
    private void shotParamatersDefinded(float forceScale, Transform arrowHead)
    {
        // Happens when cursor is already out of the assigned game area
        if (currentBean == null) return;

        // The launch force is maxForce times the bar value, for example 50 × 0.5 = 25.
        Geom.launchObj(currentBean, currentBean.transform.position, arrowHead.position, maxForce * forceScale);
        currentBean.GetComponent<ObjectSequence>().setCurrentChildIndex(2);
        mainScript.sManager.Play(mainScript.shootFXClip);
        // Clearing this lets Update turn clicks back on once every bean has stopped.
        currentShootParams = null;
    }
}
