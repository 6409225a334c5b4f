// Stand-in for UnityEngine.ParticleSystem, its modules and value types (Unity engine, UnityEngine.ParticleSystemModule).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public class ParticleSystem : Component
    {
        private readonly MainState mainState = new MainState();
        private readonly EmissionState emissionState = new EmissionState();

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isStopped => !isPlaying && !isPaused;
        public bool isEmitting => isPlaying && emissionState.enabled;
        /// <summary>
        /// Only Emit, Clear and a clearing Stop change this count; unlike Unity, where a playing
        /// system spawns particles at its emission rate and they die after their lifetime, nothing
        /// here simulates, so Play adds no particles and none expire.
        /// </summary>
        public int particleCount { get; private set; }

        public MainModule main => new MainModule(mainState);
        public EmissionModule emission => new EmissionModule(emissionState);

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = true;
                system.isPaused = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.isPlaying)
                {
                    system.isPlaying = false;
                    system.isPaused = true;
                }
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = false;
                system.isPaused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    system.particleCount = 0;
                }
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.particleCount = 0;
            }
        }

        public void Emit(int count)
        {
            if (count > 0)
            {
                particleCount = Math.Min(particleCount + count, Math.Max(mainState.maxParticles, particleCount));
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null)
            {
                return new[] { this };
            }
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        [Serializable]
        private sealed class MainState
        {
            public float duration = 5f;
            public bool loop = true;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
            public float simulationSpeed = 1f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxGradient startColor = Color.white;
        }

        [Serializable]
        private sealed class EmissionState
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime = 10f;
        }

        public struct MainModule
        {
            private readonly MainState state;
            internal MainModule(object state) { this.state = (MainState)state; }

            public float duration { get => state.duration; set => state.duration = value; }
            public bool loop { get => state.loop; set => state.loop = value; }
            public bool playOnAwake { get => state.playOnAwake; set => state.playOnAwake = value; }
            public int maxParticles { get => state.maxParticles; set => state.maxParticles = value; }
            public float simulationSpeed { get => state.simulationSpeed; set => state.simulationSpeed = value; }
            public MinMaxCurve startLifetime { get => state.startLifetime; set => state.startLifetime = value; }
            public MinMaxCurve startSpeed { get => state.startSpeed; set => state.startSpeed = value; }
            public MinMaxCurve startSize { get => state.startSize; set => state.startSize = value; }
            public MinMaxGradient startColor { get => state.startColor; set => state.startColor = value; }
            public float startSizeMultiplier { get => state.startSize.multiplier; set => state.startSize.multiplier = value; }
        }

        public struct EmissionModule
        {
            private readonly EmissionState state;
            internal EmissionModule(object state) { this.state = (EmissionState)state; }

            public bool enabled { get => state.enabled; set => state.enabled = value; }
            public MinMaxCurve rateOverTime { get => state.rateOverTime; set => state.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => state.rateOverTime.multiplier; set => state.rateOverTime.multiplier = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;
            public float curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = 0f;
                constantMax = constant;
                curveMultiplier = constant;
                curve = null;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
                curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                mode = ParticleSystemCurveMode.Curve;
                constantMin = 0f;
                constantMax = 0f;
                curveMultiplier = multiplier;
                this.curve = curve;
            }

            public float constant
            {
                get => constantMax;
                set
                {
                    constantMax = value;
                    if (mode == ParticleSystemCurveMode.Constant) curveMultiplier = value;
                }
            }

            internal float multiplier
            {
                get => mode == ParticleSystemCurveMode.Constant || mode == ParticleSystemCurveMode.TwoConstants ? constantMax : curveMultiplier;
                set
                {
                    if (mode == ParticleSystemCurveMode.Constant) constant = value;
                    else if (mode == ParticleSystemCurveMode.TwoConstants) constantMax = value;
                    else curveMultiplier = value;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                colorMin = color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }

            public Color color
            {
                get => colorMax;
                set => colorMax = value;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
