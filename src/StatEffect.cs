/*
 * Base for effects that play out over time. Execute runs the subclass's OnTick coroutine on the
 * target Stats component and passes it the tick count and interval set on the asset.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public abstract class StatEffect : ScriptableObject
{
	[SerializeField]
	private int tickCount;
	[SerializeField]
	private float tickInterval;

	public abstract IEnumerator OnTick(Stats _stats, int _tickCount, float _tickInterval, GameObject _cause, IDamageCallback _callBack);

	public void Execute(Stats _stats, GameObject _cause, IDamageCallback _callBack)
	{
		_stats.StartCoroutine(OnTick(_stats, tickCount, tickInterval, _cause, _callBack));
	}
}
