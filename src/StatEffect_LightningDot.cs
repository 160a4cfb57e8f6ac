/*
 * Deals repeated lightning damage to a target and chains the same damage to nearby enemies,
 * drawing a beam for each hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StatEffect_LightningDot", menuName = "Masked/StatEffects/LightningDot")]
public class StatEffect_LightningDot : StatEffect
{
	[SerializeField]
	private ScriptablePoolContainer lightningBeamContainer;

	public override IEnumerator OnTick(Stats _stats, int _tickCount, float _tickInterval, GameObject _cause, IDamageCallback _callback)
	{
		// Counts ticks down to zero, so a tick count of 0 runs none. The health check below ends
		// the loop early once the target reaches 0 HP.
		while(_tickCount != 0)
		{
			if(_stats.MinHP <= 0)
			{
				break;
			}

			// Integer Random.Range excludes the upper bound, so each tick rolls 2 or 3. The target
			// and every chained enemy take that same amount.
			var damage = Random.Range(2, 4);
			_stats.Damage(damage, _stats.transform.position, _cause);
			_callback.OnDamageDone(_stats, new DamageInfo(_stats.MinHP, _stats.MaxHP, _stats.transform.position, _stats.transform.position, "Player", damage), false);	

			// A beam whose start and end are the same point marks the hit on the target itself.
			Beam getBeam = lightningBeamContainer.Retrieve(new Vector3(), Quaternion.identity).GetComponent<Beam>();
			Vector3 pos = _stats.transform.position + Vector3.up * 0.45f;
			getBeam.DrawBeam(0.35f, pos, pos);

			// Collects hits from a radius-2 sphere cast upward from the target. Every Enemy-tagged
			// hit other than the target is damaged and linked to it by a beam.
			var raycastHits = Physics.SphereCastAll(_stats.transform.position, 2f, Vector3.up * 0.2f);
			for(int i = 0; i < raycastHits.Length; i++)
			{
				if(raycastHits[i].transform.CompareTag("Enemy") && raycastHits[i].transform != _stats.transform)
				{
					Stats getTargetStats = raycastHits[i].transform.gameObject.GetComponent<Stats>();
					getTargetStats.Damage(damage, raycastHits[i].transform.position, _cause);
					_callback.OnDamageDone(getTargetStats, new DamageInfo(_stats.MinHP, _stats.MaxHP, raycastHits[i].transform.position, _stats.transform.position, "Player", damage), false);	

					getBeam = lightningBeamContainer.Retrieve(new Vector3(), Quaternion.identity).GetComponent<Beam>();
					Vector3 startPostion = _stats.transform.position + Vector3.up * 0.45f;
					Vector3 endPosition = raycastHits[i].transform.position + Vector3.up * 0.45f;
					getBeam.DrawBeam(0.35f, startPostion, endPosition);

					// Pauses 0.15 seconds between chained hits, so a tick that chains to 3 enemies
					// takes 0.45 seconds plus the tick interval.
					yield return new WaitForSeconds(0.15f);
				}
			}

			yield return new WaitForSeconds(_tickInterval);
			_tickCount--;
		}
	}
}
