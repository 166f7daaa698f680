/*
 * Runs an ingredient-catching round. Each good ingredient i gets a random target count shown by
 * numbers[i], and items spawn at free spawn points every addItemInterval seconds, fading out
 * unless clicked. Clicking a good item below its target counts it and redraws the indicators,
 * while a bad item or one past its target costs a life. Meeting every target wins, and each
 * finished ingredient raises the chance of good spawns. The spawn rule blocks a point while its
 * item lives, and itemDone unblocks it when the item is clicked or fades out.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using EduUtils.Visual;
using EduUtils.Sound;
using EduUtils.Interface;

public class IngridientGatherer : MainGameScript
{
	public bool canClick = true;


	public LifeHUD lifeHUD;

	public AudioClip goodFX, badFX;

	public GameObject clickEffectPrefab;

	public ObjectSequence ingridientPrefab;

	public ObjectSequence[] numbers;

	public ObjectSequence[] yeastIndicators,saltIndicators,waterIndicators;
	/// <summary>
	/// Indicator groups in the order yeast, salt, water; group i shows currentCounts[i], so it must
	/// line up with good item index i and with numbers[i].
	/// </summary>
	private List<ObjectSequence[]> allIndicators = new List<ObjectSequence[]>();

	public float itemDisapearSpeed = 1;

	public float addItemInterval = .5f;

	public Transform[] spawnPoints;

	/// <summary>
	/// Percent chance of a good item, raised by 7 for each finished ingredient.
	/// </summary>
	public float goodItemProc = 10;

	/// <summary>
	/// Children 0 up to this index of ingridientPrefab are good ingredients; the remaining children
	/// are bad.
	/// </summary>
	public int lastGoodItemIndex = 2;

	public int[] currentCounts;
	private int completed = 0;


	private Randomizer procRandomizer,goodRandomizer,badRandomizer, spawnRandom,numberRandomizer;

	private SoundManager sManager;
	private SoundClip goodFXClip, badFXClip;

	// Use this for initialization
	void Start () {

		SoundManager.reset();
		sManager = SoundManager.getInstance();

		goodFXClip = sManager.addSound(goodFX,"SFX");
		badFXClip = sManager.addSound(badFX,"SFX");



		allIndicators.Add(yeastIndicators);
		allIndicators.Add(saltIndicators);
		allIndicators.Add(waterIndicators);

		currentCounts = new int[numbers.Length];
		for(int i = 0 ; i < currentCounts.Length;i++)
		{
			currentCounts[i] = 0;
		}

		procRandomizer = new Randomizer(1,100);
		goodRandomizer = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(0,lastGoodItemIndex);
		badRandomizer = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(lastGoodItemIndex+1,ingridientPrefab.children.Length-1);
		spawnRandom = Randomizer.CreateRandomizer<SecondaryBlockRule>(spawnPoints);
		// Each number display shows a random child, and its target count is that child index plus
		// one, so index 2 asks for 3 items.
		numberRandomizer = new Randomizer(numbers[0].children);

		foreach(ObjectSequence number in numbers)
		{
			number.setCurrentChildIndex(numberRandomizer.getRandom());
		}

		addItem();
	}

	private void addItem()
	{
		// Refills the spawn points once all are used; if none are free even after that, the next
		// try is scheduled.
		if(!spawnRandom.randomRule.hasNumbersLeft())
			spawnRandom.randomRule.Reset();

		if(!spawnRandom.randomRule.hasNumbersLeft())
		{
			Invoke("addItem",addItemInterval);
			return;
		}


		int spawnIndex = spawnRandom.getRandom();
		Transform spawnPoint = spawnPoints[spawnIndex];


		// With goodItemProc at 10, a roll of 1 to 10 picks a good ingredient; after two finished
		// ingredients the limit is 24.
		Randomizer itemRandomizer = procRandomizer.getRandom(true) <= goodItemProc? goodRandomizer : badRandomizer;

		ObjectSequence item = Object.Instantiate(ingridientPrefab);
		item.setCurrentChildIndex(itemRandomizer.getRandom());

		item.transform.position = spawnPoint.transform.position;

		//register within manager
		(spawnRandom.randomRule as SecondaryBlockRule).addSecondaryBlock(spawnIndex,item.transform);

		// Fades the sprite to fully transparent white; if no click comes first, itemDone removes
		// the item when the fade ends.
		Color endColor = new Color(255/(float)255,255/(float)255,255/(float)255,0/(float)255);
		item.CurrentChild.GetComponent<SpriteRenderer>().DOColor(endColor,itemDisapearSpeed).SetEase(Ease.Linear).OnComplete(()=>{
			itemDone(item);
		});

		item.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += itemClick;

		// addItem reschedules itself, forming the spawn loop that CancelInvoke stops when the
		// round ends.
		Invoke("addItem",addItemInterval);
	}

	private void itemClick(ObjectSequence target, MouseEventType type)
	{
		if(type == MouseEventType.DOWN && canClick)
		{
			if(target.CurrentChildIndex <= lastGoodItemIndex)
			{
				// Counts only while below the target: if numbers[1] shows index 2, item 1 is
				// counted three times, and a fourth click costs a life.
				if(currentCounts[(int)target.CurrentChildIndex] < numbers[(int)target.CurrentChildIndex].CurrentChildIndex + 1)
				{
					Debug.Log("good item click");
					sManager.Play(goodFXClip);
					currentCounts[(int)target.CurrentChildIndex] ++;
					renderCounts();

					// Each ingredient meets its target exactly once, because later clicks take the
					// too-many branch, so completed cannot overshoot.
					if(currentCounts[(int)target.CurrentChildIndex] == numbers[(int)target.CurrentChildIndex].CurrentChildIndex + 1)
					{
						Debug.Log("Collected enough out of this!");
						goodItemProc += 7;

						completed++;
						if(completed == numbers.Length)
						{
							canClick = false;
							CancelInvoke();
							DOTween.KillAll();
                            Debug.Log("end game good!");
                            die(MainScriptDieType.Victory);
						}

					}
				}
				else
				{
					Debug.Log("Too many of this item clicked!");
					sManager.Play(badFXClip);
					if(lifeHUD.decreaseLifes() == 0)
					{
						Debug.Log("END GAME BAD");
						canClick = false;
						CancelInvoke();
                        die(MainScriptDieType.Dead);

					}
				}

			}
			else
			{
				Debug.Log("bad item click");
				sManager.Play(badFXClip);
				if(lifeHUD.decreaseLifes() == 0)
				{
						Debug.Log("END GAME BAD");
						canClick = false;
						CancelInvoke();
                        die(MainScriptDieType.Dead);
                }
			}

			// Every handled click spawns the click effect and removes the item, good or bad.
			Object.Instantiate(clickEffectPrefab,target.transform.position,Quaternion.identity);
			itemDone(target);
		}
	}

	private void renderCounts()
	{

		// Each group is redrawn from scratch: every indicator goes to child 1, then the first
		// currentCounts[i] go to child 0, so a count of 2 marks indicators 0 and 1.
		for(int i = 0; i < allIndicators.Count;i++)
		{
			ObjectSequence[] indicators = allIndicators[i];
			foreach(ObjectSequence indicator in indicators)
				indicator.setCurrentChildIndex(1);

			for(int j = 0 ; j < currentCounts[i] ; j++)
			{
				indicators[j].setCurrentChildIndex(0);
			}
		}
	}

	private void itemDone(ObjectSequence item)
	{
		(spawnRandom.randomRule as SecondaryBlockRule).removeSecondaryBlock(item.transform);
		Object.Destroy(item.gameObject);
	}
}
