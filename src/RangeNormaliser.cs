/*
 * Maps an input onto the serialized input range as a fraction, clamped at 0 below and at the input
 * upper bound above, then scales that fraction linearly into the output range.
 */
using UnityEngine;

[System.Serializable]
public class RangeNormaliser
{
	[SerializeField]
	float m_inputLower;
	[SerializeField]
	float m_inputUpper = 1.0f;
	
	[SerializeField]
	float m_outputLower;
	[SerializeField]
	float m_outputUpper = 1.0f;
	
	
	public float Normalise(float input)
	{
		input = input.ClampToCeiling(m_inputUpper);
		return (input - m_inputLower).ClampToFloor(0.0f) / (m_inputUpper - m_inputLower);
	}
	
	public float GetOutput(float input)
	{
		return m_outputLower + ((m_outputUpper - m_outputLower) * Normalise(input));
	}
}
