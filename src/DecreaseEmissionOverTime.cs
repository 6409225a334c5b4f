using UnityEngine;

/// <summary>
/// This class decreases a particle system's emission rate over time.
/// </summary>
public class DecreaseEmissionOverTime : MonoBehaviour {
    [SerializeField] private float decreasePerSec = 500;
    private ParticleSystem particleSys;

    #region Unity Lifecycle Methods

    private void Start() {
      // Needs a ParticleSystem on the same GameObject.
      particleSys = GetComponent<ParticleSystem>();
      // Starts from the configured rate, taken as its constant part as Update reads it.
      ParticleSystem.EmissionModule emissionModule = particleSys.emission;
      emissionModule.rateOverTime = emissionModule.rateOverTime.constant;
    }

    private void Update() {
      // EmissionModule is a struct handle, so writes through this local copy still reach the
      // particle system.
      ParticleSystem.EmissionModule emissionModule = particleSys.emission;
      // Reads only the constant part of the rate curve, and stops at zero.
      emissionModule.rateOverTime = Mathf.Max(0f, emissionModule.rateOverTime.constant - Time.deltaTime * decreasePerSec);
    }

    #endregion
}
