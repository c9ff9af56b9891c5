/*
 * Randomly steers the Curved World global Y bend, so the track appears to curve left and right.
 * Every `delay` seconds a new target is drawn from `values`. Each frame the bend eases toward the
 * current target.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class CWTurn : MonoBehaviour 
{
	public float[] values;
	public float speed;
	public float delay;
	private float timer;
	public CurvedWorld_GlobalController controller;

	private float targetValue;

	void Start ()
	{
	
	}

	void Update () 
	{
		// While a menu is open, the bend and the timer are both frozen.
		if(GameMenu.Instance.state != Page.None)
			return;
		if(timer < delay)
			timer += Time.deltaTime;
		else
		{
			targetValue = values[Random.Range(0, values.Length)];
			timer = 0;
		}
		// Each frame closes a `speed * deltaTime` share of the gap to the target. For example,
		// speed 2 at 0.02 s moves the bend 4% of the way.
		controller._V_CW_Y_Bend_Size_GLOBAL = Mathf.Lerp(controller._V_CW_Y_Bend_Size_GLOBAL, targetValue, speed * Time.deltaTime);
	}
}
