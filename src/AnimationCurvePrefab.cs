/*
 * Holds an inspector-set AnimationCurve so other code can sample it through Evaluate.
 */
using UnityEngine;

public class AnimationCurvePrefab : MonoBehaviour
{
	[SerializeField] private AnimationCurve m_curve;
	
	// -------------------------------------
	// Runtime
	// -------------------------------------
	public float Evaluate(float input)
	{
		return m_curve.Evaluate(input);
	}
}
