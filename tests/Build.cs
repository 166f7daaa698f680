using System.Linq;
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Headless;
using UnityEngine;

/// <summary>
/// Builds a game's scene as a scene file would: objects under an inactive root, fields set, then
/// the root activated so every Awake runs before any Start.
/// </summary>
static class Build
{
    public static GameObject Root;

    /// <summary>A new scene with a seeded Random and no reported outcome; returns its inactive root.</summary>
    public static GameObject Scene(int seed = 1)
    {
        Player.NewScene();
        UnityEngine.Random.InitState(seed);
        MainGameInfo.outcome = null;
        Root = new GameObject("scene");
        Root.SetActive(false);
        return Root;
    }

    /// <summary>Makes the scene live and runs its first frame (Start).</summary>
    public static void Play()
    {
        Root.SetActive(true);
        Player.Step();
    }

    public static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.parent = (parent ?? Root).transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>An object with a box collider, the size a child's finger needs.</summary>
    public static GameObject Button(string name, GameObject parent = null, float x = 0, float y = 0, float size = 1)
    {
        var go = Go(name, parent, x, y);
        go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        return go;
    }

    /// <summary>A sequence with children named "0", "1"...</summary>
    public static ObjectSequence Seq(string name, int children, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = Go(name, parent, x, y);
        for (int i = 0; i < children; i++)
            Go(i.ToString(), go);
        return go.AddComponent<ObjectSequence>();
    }

    public static LifeHUD Lives(int count)
    {
        var hud = Go("lives");
        for (int i = 0; i < count; i++)
            Go("life" + i, hud);
        return hud.AddComponent<LifeHUD>();
    }

    /// <summary>How many children of the object are shown (the lives of a LifeHUD).</summary>
    public static int Shown(Component parent) => Enumerable.Range(0, parent.transform.childCount).Count(i => parent.transform.GetChild(i).gameObject.activeSelf);

    /// <summary>A particle effect prefab that plays for the given seconds, then destroys itself.</summary>
    public static ParticleSystemCleaner Effect(string name = "effect", float seconds = 1)
    {
        var effect = Player.NewPrefab(name);
        effect.AddComponent<ParticleSystem>().duration = seconds;
        return effect.AddComponent<ParticleSystemCleaner>();
    }

    /// <summary>Runs frames until done holds, for at most the given seconds of game time.</summary>
    public static void Until(System.Func<bool> done, float seconds = 10)
    {
        for (int frame = 0; !done(); frame++)
        {
            Xunit.Assert.True(frame < seconds / Player.FrameTime, "timed out");
            Player.Step();
        }
    }

    public static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    /// <summary>Names of the clips that are playing now.</summary>
    public static string[] Playing() => Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();

    public static void Click(GameObject go) => Player.Click(go.transform.position.x, go.transform.position.y);

    public static void Click(Component c) => Click(c.gameObject);
}

/// <summary>
/// A tween made in the editor, as the scene holds it: started in Awake on this object's
/// transform, a move to a world point or (with turnTo set) a turn, optionally calling a method of
/// the game when it ends.
/// </summary>
public class SceneTween : MonoBehaviour
{
    public string id;
    public Vector3 moveTo;
    public float turnTo;
    public float time = 1;
    public int loops = 1;
    public MonoBehaviour onDone;
    public string onDoneMethod;

    void Awake()
    {
        Tweener tween = turnTo != 0 ? transform.DORotate(new Vector3(0, 0, turnTo), time) : transform.DOMove(moveTo, time);
        tween.SetEase(Ease.Linear).SetLoops(loops, LoopType.Yoyo);
        if (id != null)
            tween.SetId(id);
        if (onDone != null)
            tween.OnComplete(() => onDone.GetType().GetMethod(onDoneMethod).Invoke(onDone, null));
    }
}
