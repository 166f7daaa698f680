using System.Collections.Generic;
using EduUtils.Events;
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine.Events;

/// <summary>
/// Spoken-question level: the player clicks every gem matching the named shape (and size) until the
/// progress bar fills.
/// </summary>
public class GemClicker : MainGameScript
{
	public GemLevelManager mainScript;
	
	public enum GemQuestionType
	{
		TYPE_ONLY,
		TYPE_AND_SIZE
	}
	
	[ReadOnly] public int collected;
	
	public ObjectSequence smallGem;//The gem to find (for relisten button)
	public GemQuestionType qType;
	public int gemsToGenerate = 30;
	
	public ObjectSequence[] bigGemPrefabs;
	public ObjectSequence[] smallGemPrefabs;

	public Transform[] gemTargets;
	
	public GameObject[] clickEffects;

	public Transform gemHolder;
	public Transform progressBar;
	
	public GameObject relistenButton;
	
	private float proggresbarIncreaseAmmount;
	
	private Randomizer qRandom;//The random generator to pick the gem to find
	private int speechIndex;
	
	private string correctNameStart = "";//The starting of the name of the gem to click - learn color & shape 
	private bool canClick = true;
	
	private List<GameObject> clickedGems;//this is used to not repeat mistakes, but to repeat successes (level continues until all gems are deleted)

	private AudibleSound gemToFindSound;
	
	// Use this for initialization
	void Start ()
	{
		//The number of gems has to be a multiple of 6 (6 types of gems)
		if(gemsToGenerate%6 != 0 || gemsToGenerate > 42)
			Debug.LogWarning("Cannot start level, gemsToGenerate must be a multiple of 6 and smaller than 42!");
		
		//Initialize random
		qRandom = new Randomizer(smallGemPrefabs);
		
		//In start generate x gems and put them on the gemHolder looking in random directions
		this.generateGems();
		
		relistenButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += RelistenButtonClicked;
		
		//Play the first question
		this.putQ();
		
		
		// The bar needs 12 correct clicks for shape-only questions and 6 for shape-and-size, each
		// step being 10.27 divided by that count.
		proggresbarIncreaseAmmount = 10.27f/(qType == GemQuestionType.TYPE_ONLY ? 12 : 6);
		
		
		
		
	}
	
	private void RelistenButtonClicked(GameObject target, MouseEventType type)
	{
		switch (type)
		{
			case MouseEventType.Click:
				if (canClick)
				{
					if (gemToFindSound != null)
					{
						if (!gemToFindSound.isPlaying)
						{
							gemToFindSound.Play();
						}
					}
					else
					{
						gemToFindSound = mainScript.sManager.Play(mainScript.speechFXClip[speechIndex]);
					}
					
				}
				break;
		}	
	}

	private void putQ()
	{
		//Clear clicked gems
		clickedGems = new List<GameObject>();
		
		//Find a random gem type - small alone or small + big
		ObjectSequence[] targetArray;
		
		if (qType == GemQuestionType.TYPE_ONLY)
		{
			targetArray = smallGemPrefabs;
			
			//First retrieve name of random gem to find
			correctNameStart = targetArray[qRandom.getRandom()].name.Split('_')[0];
			
			//Search for correct sound clip for given start of name
			this.smallGem = this.smallGemPrefabs[qRandom.randomRule.getLastBlock()];
			
			switch (correctNameStart)
			{
				case "triangle":
					speechIndex = 0;
					break;
				case "circle":
					speechIndex = 1;
					break;
				case "square":
					speechIndex = 2;
					break;
			}			
		}
		else
		{
			//50% chance of picking small or big gem
			if (Random.Range(1f, 100f) <= 50f)
			{
				targetArray = smallGemPrefabs; 
			}
			else
			{
				targetArray = bigGemPrefabs;
			}		
			
			//First retrieve name of random gem to find
			correctNameStart = targetArray[qRandom.getRandom()].name;
			
			//Search for correct sound clip for given start of name
			this.smallGem = this.smallGemPrefabs[qRandom.randomRule.getLastBlock()];
			
			switch (correctNameStart)
			{
				case "triangle_small":
					speechIndex = 3;
					break;
				case "triangle_big":
					speechIndex = 4;
					break;
				case "circle_small":
					speechIndex = 5;
					break;
				case "circle_big":
					speechIndex = 6;
					break;
				case "square_small":
					speechIndex = 7;
					break;
				case "square_big":
					speechIndex = 8;
					break;
			}
			
		}
		
		Debug.Log("asking for:" + correctNameStart);
		
		gemToFindSound = mainScript.sManager.Play(mainScript.speechFXClip[speechIndex]);
	}

	private void generateGems()
	{
		List<ObjectSequence> gems = new List<ObjectSequence>();
		
		//First make copies for all gem types, we dont need to check for # issues, because assertionstep was passed
		for(int i = 0; i <= gemsToGenerate/6; i++)
		{
			for(int j = 0; j < bigGemPrefabs.Length; j++)
			{
				ObjectSequence osBig = Instantiate(bigGemPrefabs[j]);			
				osBig.setRandomCurrentChildIndex();
				osBig.transform.parent = gemHolder;
				osBig.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += gemClick;
				gems.Add(osBig);
			}

			// Small gems are counted by bigGemPrefabs.Length, so both arrays must be the same
			// length.
			for(int j = 0; j < bigGemPrefabs.Length; j++)
			{
				ObjectSequence osSmall = Instantiate(smallGemPrefabs[j]);
				osSmall.setRandomCurrentChildIndex();
				osSmall.transform.parent = gemHolder;
				osSmall.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += gemClick;
				gems.Add(osSmall);
			}	
		}
		
		//Randomly put them on the field
		
		Randomizer rndObjPos = new Randomizer(gemTargets);
		
		foreach(ObjectSequence someGem in gems)
		{
			// Each gem takes a position drawn from gemTargets.
			someGem.transform.position = gemTargets[rndObjPos.getRandom()].position;
		}

	}
	
	private void gemClick(ObjectSequence target, MouseEventType type)
	{
		switch (type)
		{
			case MouseEventType.Click:
				// A wrong gem is remembered so clicking it again costs no further life; right gems
				// are destroyed and cannot be clicked twice.
				if (canClick && !clickedGems.Contains(target.gameObject))
				{
					if (target.name.StartsWith(this.correctNameStart))
					{
						//Do correct click
						Debug.Log("good click");

						mainScript.sManager.Play(mainScript.goodFXClip);

						Instantiate(this.clickEffects[(int)target.CurrentChildIndex], target.transform.position,
							Quaternion.identity);
						Destroy(target.gameObject);

						float newY = progressBar.position.y + proggresbarIncreaseAmmount;
						//Hardcoded overflow setter
						if (newY > -0.05f) newY = 0.01f;
						progressBar.position = new Vector3(progressBar.position.x, newY, 0);

						if (progressBar.position.y >= 0)
						{
							this.canClick = false;
							Invoke("endLevel", 0.5f);
						}
					}
					else
					{
						Debug.Log("Bad click");
						clickedGems.Add(target.gameObject);
						mainScript.sManager.Play(mainScript.badFXClip);

						if (mainScript.lifeHUD.decreaseLifes() == 0)
						{
							Debug.Log("END GAME BAD");
							canClick = false;
							die(MainScriptDieType.Dead);
						}
					}
				}
				break;
		}
	}
	
	void endLevel()
	{
		Debug.Log("end level good");
		if(LevelDone != null) LevelDone.Invoke();
	}
	
	public event UnityAction LevelDone;
}
