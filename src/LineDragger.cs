using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Common;
using DG.Tweening.Plugins.Options;
using EduUtils.Visual;
using System;

/// <summary>
/// Lets the child drag waypoints until the path is first played. The character then follows the
/// path, and LevelDone reports whether every coin was collected.
/// </summary>
public class LineDragger : MonoBehaviour {
    public LineDragerLevelManager mainScript;
    public GameObject character;
    public PathCreator creator;
    public GameObject[] coins;
    public GameObject[] obstacles;

    public ParticleSystemCleaner goodEffectprefab;
    public ParticleSystemCleaner badEffectprefab;

    ///Draggable object
    [ReadOnly]
    public GameObject dragTarget;
    /// <summary>
    /// Null until the first Play and again after the path finishes. While it is set, waypoint
    /// dragging is refused.
    /// </summary>
    Tweener pathTween;

    /// <summary>
    /// Raised with false once the crash effect ends, or at path end with whether every coin is
    /// inactive.
    /// </summary>
    public event UnityAction<bool> LevelDone;

    // Use this for initialization
    void Start () {
        //Listen to animal collision
        character.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += new ColliderEventSystem.ColliderDelegate(animalCollision);

        //Adding mouse listener to intermediate points in path
        foreach(Transform waypoint in creator.IntermediateObject)
        {
            waypoint.gameObject.AddComponent<MouseEventSystem>().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate(dragableMouseDown);
        }
    }

    /// <summary>
    /// Actions to apply when collision detected on tagged collider
    /// </summary>
    /// <param name="other"></param>
    void animalCollision(ColliderEventSystem trigger, Collider2D other)
    {
        //Test case
        if (obstacles == null)
        {
            other.gameObject.SetActive(false);
            Debug.Log("Collected starfish");
            return;
        }
        //No obstacles, collect star without effect
        if (obstacles.Length == 0)
        {
            other.gameObject.SetActive(false);
            Debug.Log("Collected starfish");
            mainScript.sManager.Play(mainScript.goodFXClip);
            return;
        }
        //not hit obstacle, collect star
        if (Array.IndexOf(obstacles, other.gameObject) == -1)
        {
            // Anything touched that is not in obstacles counts as collectible and is hidden.
            // Inactive coins are what doneTween treats as collected.
            other.gameObject.SetActive(false);
            Debug.Log("Collected starfish");
            mainScript.sManager.Play(mainScript.goodFXClip);
            Instantiate(goodEffectprefab, other.transform.position, Quaternion.identity);
        }
        else
        {
            Debug.Log("Hit obstacle");
            // Hiding the character makes Play and Pause return false from here on, so the run
            // cannot be resumed after a crash.
            character.gameObject.SetActive(false);
            pathTween.Pause();
            mainScript.sManager.Play(mainScript.badFXClip);
            GameObject effect = Instantiate(badEffectprefab.gameObject, character.transform.position, new Quaternion());
            // LevelDone(false) waits for the particle effect to report done, so the crash effect
            // plays out first.
            effect.GetComponent<ParticleSystemCleaner>().ParticleSystemDone += badEffectDone;
        }
    }

    /// <summary>
    /// Invoke function when crash effect ends
    /// </summary>
    /// <param name="target"></param>
    void badEffectDone(ParticleSystemEvent target)
    {
        if (LevelDone != null)
            LevelDone(false);
    }

    /// <summary>
    /// If clicked, allow dragging of target object
    /// </summary>
    /// <param name="target"></param>
    /// <param name="type"></param>
    void dragableMouseDown(GameObject target, MouseEventType type)
    {
        // Dragging can only start while no path tween exists, either before the first Play or
        // after the path has finished.
        if (type == MouseEventType.DOWN && pathTween == null)
        {
            // While genPath is true, PathCreator redraws the preview line every frame.
            creator.genPath = true;
            dragTarget = target;
        }
    }
	
	//Update for each frame
	void Update () {
        if (dragTarget != null)
        {
            Vector3 pos = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(EDUCam.Instance.mousePosition);
            // Keeps the dragged waypoint on the z = 0 plane whatever the camera depth.
            pos.z = 0;
            dragTarget.transform.position = pos;
        }
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            // Releasing either button ends the drag. creator.Update runs once more while genPath
            // is still true, so the final position is drawn before redrawing stops.
            dragTarget = null;
            creator.Update();
            creator.genPath = false;
        }
	}

    /// <summary>
    /// Play the level
    /// </summary>
    /// <returns></returns>
    public bool Play()
    {
        if (!character.gameObject.activeSelf)
        {
            return false;
        }
        if (pathTween == null)
        {
            creator.setGrayscale();
            character.transform.position = creator.startObject.position;
            // 8-second linear Catmull-Rom tween from startObject through the waypoints to
            // endObject. SetLookAt(0.1f) turns the character toward a point 10% of the path ahead.
            pathTween = character.transform.DOPath(creator.getRealPath(), 8f, DG.Tweening.PathType.CatmullRom, DG.Tweening.PathMode.TopDown2D, 31).SetLookAt(0.1f).SetEase(Ease.Linear).OnComplete(doneTween);
        }
        else
        {
            // Later calls resume the existing tween instead of rebuilding it.
            pathTween.Play();
        }
        return true;
    }

    /// <summary>
    /// Pause the level
    /// </summary>
    /// <returns></returns>
    public bool Pause()
    {
        if (!character.gameObject.activeSelf)
        {
            return false;
        }
        pathTween.Pause();
        return true;
    }


    /// <summary>
    /// Function called when the character reaches the end of the path
    /// </summary>
    void doneTween()
    {
        // Cleared first, which also lets waypoints be dragged again.
        pathTween = null;
        bool allCoinsCollected = true;
        // The level succeeds only if every coin is inactive. An empty coins array counts as
        // success.
        foreach(GameObject coin in coins)
        {
            if (coin.activeSelf)
                allCoinsCollected = false;
        }
        if (LevelDone != null)
            LevelDone(allCoinsCollected);
    }

}
