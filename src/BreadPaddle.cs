/*
 * Runs one oven paddle. When enabled, it resets its loaf and grows a yellow bar from zero to full
 * width over a random time. Each frame it maps the bar's width onto a bread sprite and a
 * BreadState, raising BreadStateChanged as the state advances. Killing bakeTween freezes the state
 * where it is.
 */
using UnityEngine;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using DG.Tweening;

public class BreadPaddle : MonoBehaviour 
{
	public GameObject restartButton,highlight;
	public Transform yellowBar;
	public ObjectSequence bread;
	public NumberRange breadBakeTime;
	public BreadState state = BreadState.UNBAKED;
	public Tween bakeTween;
	public event UnityEngine.Events.UnityAction<BreadPaddle,BreadState> BreadStateChanged;
	private BreadState lastState;
	private static Randomizer bakeTimeRandom;
	private Vector3 startPosition;

	public enum BreadState{
		VERY_UNBAKED,UNBAKED,BAKED,BURNED,VERY_BURNED
	}
	private void Awake(){
		// The randomizer is static, so the first paddle to wake sets the bake-time range for every
		// paddle.
		if(bakeTimeRandom == null)
			bakeTimeRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(breadBakeTime);
		startPosition = bread.transform.position;
		gameObject.SetActive(false);
	}
	private void OnEnable()
	{
		bread.transform.position = startPosition;
		bread.transform.localScale = Vector3.one;
		state = BreadState.VERY_UNBAKED;
		bread.setCurrentChildIndex(0);
		lastState = state;
		yellowBar.localScale = new Vector3(0,1,1);
		bakeTween = yellowBar.DOScale(Vector3.one ,bakeTimeRandom.getRandom()).SetEase(Ease.Linear);
		highlight.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Each fifth of the bar is one step: a width of 0.45 gives 2 (BAKED), and widths from 0.8
		// give 4 or 5, with sprites past the last child clamped to it.
		int childIndex = Mathf.FloorToInt(yellowBar.localScale.x / .2f);
		if((int)lastState != childIndex)
		{
			if(childIndex >= bread.children.Length)
			{
				bread.setCurrentChildIndex(bread.children.Length-1);
			}
			else
			{
				bread.setCurrentChildIndex( childIndex);
			}
			if(childIndex <= 3){
				state = (BreadState)childIndex;
				if(BreadStateChanged != null)
				BreadStateChanged(this,state);
			}
			else
			{
				state = BreadState.VERY_BURNED;
				// Steps 4 and 5 both map to VERY_BURNED, so the event fires once for the pair.
				if(state != lastState && BreadStateChanged != null)
				BreadStateChanged(this,state);
			}
			lastState = state;
		}
	}
}
