/*
 * Emits a burst into one of two particle systems; each public method draws a count from
 * emitAmountMinMax through UtilityBasic.GetRandomFromVector2Range and rounds it to the nearest
 * integer.
 */
using UnityEngine;

public class PlayParticleBurst : MonoBehaviour {
	
	[SerializeField] private Vector2Int emitAmountMinMax = new Vector2Int(5, 20);
	
	[SerializeField] private ParticleSystem particleSystemA, particleSystemB;

	private void Start()
	{
	}

	public void EmitParticlesA()
	{
		particleSystemA.Emit(Mathf.RoundToInt(UtilityBasic.GetRandomFromVector2Range(emitAmountMinMax)));
	}
	
	public void EmitParticlesB()
	{
		particleSystemB.Emit(Mathf.RoundToInt(UtilityBasic.GetRandomFromVector2Range(emitAmountMinMax)));
	}

	private void Update()
	{
	}
}
