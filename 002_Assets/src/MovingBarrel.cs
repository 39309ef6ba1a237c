/*
 * While Moving, slides along x at 200 units a second and wraps from past -2000 to 2000 or the
 * reverse.
 */
using UnityEngine;

public class MovingBarrel : MonoBehaviour 
{
	public bool Moving;
	public bool LeftDirection;

	void Update()
	{
		if (Moving)
		{
			Vector3 newPos = transform.position;

			if (LeftDirection)
			{
				newPos.x -= Time.deltaTime * 200;

				if (newPos.x < -2000)
				{
					newPos.x = 2000;
				}
			}
			else
			{
				newPos.x += Time.deltaTime * 200;
				
				if (newPos.x > 2000)
				{
					newPos.x = -2000;
				}
			}

			transform.position = newPos;
		}
	}
}
