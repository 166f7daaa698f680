/*
 * Runs a colour-sorting game. Strips of paint swatches are spawned on a timer, the player picks
 * three consecutive shades of one colour group, and each finished trio is poured into the matching
 * cauldron. Start keeps calling addPaintStrip, which connects every swatch to colorClick. Valid
 * picks fly to slots in flyTargets, and flyDone counts their arrivals. After the third arrival,
 * doCompleteCurrentSelection pours the trio into a cauldron and ends the game once every cauldron
 * reports complete. The reset and completion paths share canClick, lastSelection and
 * currentSelection, and both swap in a fresh list before acting on the old one.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using Random = UnityEngine.Random;

public class FiftyShadesOfClick : MainGameScript
{
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    public GameObject resetButton;

    public GameObject colorStripPrefab;
    public bool canClick = true;
    public ColorCauldron[] cauldrons;
    public float colorStripSpeed = 20;

    /// <summary>
    /// Turns the start and end positions of a swatch's flight into the flight's duration.
    /// </summary>
    public TimeCalculator flyCalculator = new TimeCalculator(1,1);
    /// <summary>
    /// -1 means no swatch of the current trio is picked; otherwise it holds the shade index of the
    /// last valid pick.
    /// </summary>
    [ReadOnly] public int lastSelection = -1;
    public List<ObjectSequence> currentSelection = new List<ObjectSequence>();
    
    public int selectedCount { get{ return currentSelection.Count; } }
    
    public Transform[] flyTargets;
    /// <summary>
    /// Counts finished fly tweens for the current trio; it is reset only when a trio's first swatch
    /// is picked.
    /// </summary>
    private int tweensComplete = 0;

    /// <summary>
    /// Created lazily on the first strip and rebuilt whenever it runs out of numbers, so the colour
    /// range can widen as cauldrons complete.
    /// </summary>
    private EduUtils.GameUtil.Randomizer colorRandom;
    
    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip; 
    private SoundClip clickFXClip;
    // Use this for initialization
    void Start () {
        
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        
        // Spawning starts at once and repeats every half of colorStripSpeed, e.g. every 10 seconds
        // with the default of 20.
        InvokeRepeating("addPaintStrip", 0, colorStripSpeed/2);
		
		for (int i = 0; i < cauldrons.Length; i++)
		{
			// Cauldron i shows blob child i, so cauldron order must match the group index that
			// doCompleteCurrentSelection uses to pick a cauldron.
			cauldrons[i].colorBlob.setCurrentChildIndex(i);
			cauldrons[i].Init();

			// Disabling each animator for a random 0 to 0.5 s offsets the cauldrons' bubbling so
			// they do not animate in step.
			StartCoroutine(doAnimDelay(cauldrons[i]));
		}

		resetButton.AddComponent<MouseEventSystem>().MouseEvent += doReset;
	}

	private void doReset(GameObject target,EduUtils.Events.MouseEventType type)
	{
		if (canClick && type == EduUtils.Events.MouseEventType.MOUSE_UP)
		{
			// The list is swapped out before its swatches are destroyed, so currentSelection never
			// refers to destroyed objects.
			List<ObjectSequence> tempSelection = currentSelection;
			currentSelection = new List<ObjectSequence>();
			lastSelection = -1;
			
			foreach (ObjectSequence item in tempSelection)
			{
				Destroy(item.gameObject);
			}
		}
	}

	IEnumerator doAnimDelay(ColorCauldron cauldron)
	{
		Animator bubbleAnim = cauldron.bubbleAnim;
		
		bubbleAnim.enabled = false;
		yield return new WaitForSeconds(Random.Range(0, 0.5f));
		bubbleAnim.enabled = true;
		
		yield break;
	}

	private void addPaintStrip()
	{
		GameObject strip = Instantiate(colorStripPrefab);

		// Relies on the strip prefab already having a tween that targets it right after
		// instantiation; when that first tween completes, it destroys the strip.
		Tween tween = DOTween.TweensByTarget(strip)[0];
		tween.OnComplete(() =>
		{
			Destroy(strip);
		});
		
		ObjectSequence[] stripObjects = strip.GetComponentsInChildren<ObjectSequence>();

		// Colours are locked three shades per group: remaining is 2 minus the completed-cauldron
		// count, floored at 0. With 15 shades and no cauldron done, maxColorIndex is 14 - 3*2 = 8;
		// after one cauldron completes it is 11, and after two it is 14. getCompleteCount also
		// shows ticks for newly completed cauldrons.
		if (colorRandom == null)
		{
			int maxColorIndex = stripObjects[0].children.Length-1;
			int remaining = (5-getCompleteCount());
			remaining -= 3;
			remaining = remaining < 0 ? 0 : remaining;
			maxColorIndex -= 3 *remaining;
			Debug.Log("max color index:"+maxColorIndex+" becase:"+(stripObjects[0].children.Length-1)+"- 3 * "+remaining);
			colorRandom = new EduUtils.GameUtil.Randomizer(0, maxColorIndex);
		}

		for (int i = 0; i < stripObjects.Length; i++)
		{
			
			// When the pool is exhausted, the randomizer is rebuilt with a freshly computed range,
			// and the old rule's last block is carried into the new rule.
			if (!colorRandom.randomRule.hasNumbersLeft())
			{
				int block = colorRandom.randomRule.getLastBlock();
				
				int maxColorIndex =  stripObjects[0].children.Length-1;
				int remaining = (5-getCompleteCount());
				remaining -= 3;
				remaining = remaining < 0 ? 0 : remaining;
				maxColorIndex -= 3 * remaining;
				Debug.Log("max color index:"+maxColorIndex+" becase:"+(stripObjects[0].children.Length-1)+"- 3 * "+remaining);
				colorRandom = new EduUtils.GameUtil.Randomizer(0,maxColorIndex);
				colorRandom.randomRule.addBlock(block);
			}
			
			// Every swatch in the strip gets its own draw and its own colorClick handler.
			stripObjects[i].setCurrentChildIndex(colorRandom.getRandom());
			SequenceMouseEvent mouseEventSystem = stripObjects[i].GetComponent<SequenceMouseEvent>();
			mouseEventSystem.MouseEvent += colorClick;
		}
	}

	private void colorClick(ObjectSequence target, MouseEventType type)
	{
		if (type == MouseEventType.MOUSE_UP && canClick)
		{
			
			// A trio can only start when nothing is selected, and only on a shade whose index is a
			// multiple of three, which is the first shade of a group.
			if ((lastSelection == -1 && selectedCount == 0) && (target.CurrentChildIndex == 0 || target.CurrentChildIndex % 3 == 0))
			{
				// Reset here so the arrival count belongs to the trio just begun.
				tweensComplete = 0;
				Debug.Log ("Good click!");
				sManager.Play(clickFXClip);
				lastSelection = (int) target.CurrentChildIndex;
				currentSelection.Add(target);
				// The Add has already raised selectedCount, so the first pick goes to slot 0, the
				// second to slot 1, and so on.
				flyToTarget(target, flyTargets[selectedCount - 1]);
				return;
			}
			else if (target.CurrentChildIndex == lastSelection + 1 && target.CurrentChildIndex % 3 != 0)
			{
				// Reached when the pick is the next index within the same group. After 3, picking
				// 4 and then 5 succeeds, while 6 fails because it starts a new group, which also
				// caps a trio at three swatches.
				Debug.Log ("Good click!");
				sManager.Play(clickFXClip);
				lastSelection = (int) target.CurrentChildIndex;
				currentSelection.Add(target);
				flyToTarget(target, flyTargets[selectedCount - 1]);
				return;
			}
			else
			{
				// A wrong pick only plays a sound; the partial trio stays selected.
				Debug.Log ("bad click!");
				sManager.Play(badFXClip);
			}
		}
	}

	void flyToTarget(ObjectSequence paint, Transform moveTarget)
	{
		// Detaching keeps the swatch alive and in place when its strip moves or is destroyed.
		paint.transform.parent = null;

		// Stops any tweens targeting the swatch's GameObject so they do not fight the flight.
		DOTween.Kill(paint.gameObject);

		float time = flyCalculator.calcTime(paint.transform.position, moveTarget.position);

		// Only the move tween reports completion, so flyDone runs once per swatch.
		paint.transform.DOMove(moveTarget.position, time)
			.SetEase(Ease.Linear)
				.OnComplete(flyDone);
		paint.transform.DOScale(moveTarget.localScale, time)
			.SetEase(Ease.Linear);
	}

	void flyDone()
	{
		tweensComplete++;

		// The equality test makes the third arrival start the pour exactly once.
		if (tweensComplete == 3)
		{
			canClick = false;
			sManager.Play(goodFXClip);
			StartCoroutine(doCompleteCurrentSelection());
		}
	}
	IEnumerator doCompleteCurrentSelection()
	{
		// Swapping the list first lets new picks begin on an empty list while this trio is being
		// poured.
		List<ObjectSequence> toComplete = currentSelection;
		currentSelection = new List<ObjectSequence>();
		lastSelection = -1;

		// The first shade's index divided by three picks the cauldron; e.g. index 9 maps to
		// cauldron 3, and index 0 stays 0.
		int colorIndex = (int)toComplete[0].CurrentChildIndex;
		if (colorIndex != 0)
		{
			colorIndex /= 3;
		}
		ColorCauldron cauldron = cauldrons[colorIndex];

		// Clicking is turned back on before the pour whenever any cauldron is still incomplete;
		// otherwise it stays off from flyDone onward.
		foreach (ColorCauldron item in cauldrons)
		{
			if (!item.isComplete)
			{
				canClick = true;
				break;
			}
		}
		
		foreach (ObjectSequence item in toComplete)
		{
			item.transform.DOMove(cauldron.transform.position, 0.5f).SetEase(Ease.Linear);
		}

		yield return new WaitForSeconds(0.5f);

		foreach (ObjectSequence item in toComplete)
		{
			Destroy(item.gameObject);
		}
		// setLiquidColor receives the group index, not a shade index.
		cauldron.setLiquidColor(colorIndex);
		cauldron.sets++;

		// This runs after sets is raised, so a cauldron finished by this pour is counted and gets
		// its tick here.
		if (getCompleteCount() == cauldrons.Length)
		{
			// Stops strip spawning and all tweens before reporting victory.
			this.CancelInvoke();
			DOTween.KillAll();
			
			Debug.Log("End game good!");
			die(MainScriptDieType.Victory);
		}
	}

	/// <summary>
	/// Counts cauldrons whose isComplete is true. The first count that sees a cauldron complete
	/// shows its tick and plays the good sound; the tick's active state keeps this from repeating.
	/// </summary>
	private int getCompleteCount()
	{
		int completeCount = 0;
		foreach (ColorCauldron cauldron in cauldrons)
		{
			if (cauldron.isComplete)
			{
				if (!cauldron.tick.activeSelf)
				{
					sManager.Play(goodFXClip);
					cauldron.tick.SetActive(true);
				}
 				completeCount++;
			}
		}

		return completeCount;
	}
}
