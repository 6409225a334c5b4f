/*
 * Blends the hue-vs-hue and hue-vs-saturation curves of _volume's Color Curves override between
 * the main volume's curves and _volume's own starting curves, using _volume's weight. Start copies
 * both volumes' keys into new AnimationCurves, and Update then rewrites each live key of _volume
 * from those copies every frame. Keys are paired by index, so the main curves need at least as
 * many keys as the initial ones, and in matching positions.
 */
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine;

public class PostFXWeightBlender : MonoBehaviour
{
	[SerializeField] private Volume _mainVolume;
	[SerializeField] private Volume _volume;

	private ColorCurves _colorCurvesEffect, _mainColorCurvesEffect;
	[SerializeField] private AnimationCurve _initialCurveHueVsHue, _initialCurveHueVsSat;
	private AnimationCurve _mainCurveHueVsHue, _mainCurveHueVsSat;

	private void Start()
	{
		_volume.profile.TryGet(typeof(ColorCurves), out _colorCurvesEffect);
		_mainVolume.profile.TryGet(typeof(ColorCurves), out _mainColorCurvesEffect);
		
		// Replaces any curve set in the Inspector with a copy of the live key times and values, so
		// the MoveKey edits in Update do not change this copy.
		_initialCurveHueVsHue = new AnimationCurve();
		for (int i = 0; i < _colorCurvesEffect.hueVsHue.value.length; i++)
		{
			_initialCurveHueVsHue.AddKey(_colorCurvesEffect.hueVsHue.value[i].time, _colorCurvesEffect.hueVsHue.value[i].value);
		}
		
		_initialCurveHueVsSat = new AnimationCurve();
		for (int i = 0; i < _colorCurvesEffect.hueVsSat.value.length; i++)
		{
			_initialCurveHueVsSat.AddKey(_colorCurvesEffect.hueVsSat.value[i].time, _colorCurvesEffect.hueVsSat.value[i].value);
		}


		_mainCurveHueVsHue = new AnimationCurve();
		for (int i = 0; i < _mainColorCurvesEffect.hueVsHue.value.length; i++)
		{
			_mainCurveHueVsHue.AddKey(_mainColorCurvesEffect.hueVsHue.value[i].time, _mainColorCurvesEffect.hueVsHue.value[i].value);
		}
        
		_mainCurveHueVsSat = new AnimationCurve();
		for (int i = 0; i < _mainColorCurvesEffect.hueVsSat.value.length; i++)
		{
			_mainCurveHueVsSat.AddKey(_mainColorCurvesEffect.hueVsSat.value[i].time, _mainColorCurvesEffect.hueVsSat.value[i].value);
		}
	}

	private void Update()
	{
		for (int i = 0; i < _initialCurveHueVsHue.length; i++)
		{
			float weight = _volume.weight;

			// Weight 0 gives the main curve and weight 1 the initial one; with main 0.2, initial
			// 0.6 and weight 0.25 the key becomes 0.2 + 0.25 * 0.4 = 0.3.
			float currentValue = Mathf.Lerp(_mainCurveHueVsHue[i].value,_initialCurveHueVsHue[i].value, weight);
			
			// The time comes from the initial copy, so only key values change from frame to frame.
			_colorCurvesEffect.hueVsHue.value.MoveKey(i, new Keyframe(_initialCurveHueVsHue[i].time, currentValue));
		}
        
		for (int i = 0; i < _initialCurveHueVsSat.length; i++)
		{
			float weight = _volume.weight;

			float currentValue = Mathf.Lerp(_mainCurveHueVsSat[i].value,_initialCurveHueVsSat[i].value, weight);
			
			_colorCurvesEffect.hueVsSat.value.MoveKey(i, new Keyframe(_initialCurveHueVsSat[i].time, currentValue));
		}
	}
}
