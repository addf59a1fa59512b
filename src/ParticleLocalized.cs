using UnityEngine;

/// <summary>
/// A particle child whose material depends on the language: the string table maps m_materialKey to
/// the material resource for the current language.
/// </summary>
public class ParticleLocalized : MonoBehaviour
{
	[SerializeField] private string m_materialKey;

	public void Localise()
	{
		string materialName = DriftGame.Instance.StringTable.GetValue(m_materialKey);
		if (materialName != null && renderer != null)
		{
			renderer.material = Resources.Load<Material>(materialName);
		}
	}
}
