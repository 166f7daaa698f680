/*
 * Shows a score as a bar whose x scale is currentValue over maxValue, plus a gold marker whose y
 * moves linearly from minGoldY to maxGoldY.
 */
using UnityEngine;

public class ScoreBag : MonoBehaviour 
{

	public float minGoldY, maxGoldY;

	public Transform bar, gold;

	public int maxValue;

	private int _currentValue;

	public int currentValue
	{
		get{
			return _currentValue;
		}
		set{
			_currentValue = value;

			bar.localScale = new Vector3(value/(float)maxValue,1,1);

			if(maxValue == 0){
				throw new System.DivideByZeroException("maxValue cannot be null!");
			}
			// With minGoldY 0, maxGoldY 4, maxValue 8 and value 2, the gold sits at y 1; a
			// maxValue of 0 throws after the bar is scaled.
			float goldY = (value * (maxGoldY - minGoldY) / maxValue);
			goldY+=minGoldY;
			Vector3 goldPos = gold.position;
			goldPos.y = goldY;
			gold.position = goldPos;
		}
	}

	// Use this for initialization
	void Start () 
	{
		
	}

	/// <summary>
	/// Puts both visuals back at zero without changing _currentValue.
	/// </summary>
	public void Reset(){
		Vector3 goldPos = gold.position;
		goldPos.y = minGoldY;
		gold.position = goldPos;

		bar.localScale = new Vector3(0,1,1);
	}

}
