/*
 * Rest state of the ad fill machine: no placement is being filled, so a new hook may start one.
 */
using UnityEngine;
using Engine;

public class IdleAdState : BaseState
{
	public IdleAdState()
	{
	}
}
