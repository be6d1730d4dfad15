/*
 * Points a material at the "Futile/Blur" shader and writes the stored blur amount, multiplied by a
 * fixed ratio, into its "_BlurAmount" property. With the default amount 15 and ratio 0.0001, the
 * shader receives 0.0015. A null material is logged as an error and left as it is.
 */
using UnityEngine;

public class BlurShader : MonoBehaviour
{
	private Shader m_blurShader;

	[SerializeField]
	private float m_blurAmount = 15f;
	private float m_defaultScaleRatio = 0.0001f;

	public BlurShader()
	{
		m_blurAmount = blurAmount;
	}
	
	private void Awake()
	{

	}

	public void ApplyBlur(Material material)
	{
		if (material == null)
		{
            D.Error("[BlurShader.cs] - no material available!", true);
			return;
		}

		m_blurShader = Shader.Find("Futile/Blur");

		material.shader = m_blurShader;
		material.SetFloat("_BlurAmount", m_defaultScaleRatio * m_blurAmount);
	}

	public void ApplyBlur(Material material, float blurAmount)
	{
		if (material == null)
        {
			D.Error("[BlurShader.cs] - no material available!", true);
			return;
		}

		m_blurShader = Shader.Find("Futile/Blur");
		// This overload also stores the amount, so later one-argument calls reuse it.
		m_blurAmount = blurAmount;
		
		material.shader = m_blurShader;
		material.SetFloat("_BlurAmount", m_defaultScaleRatio * m_blurAmount);
	}

	public float blurAmount
    {
		get
        {
			return m_blurAmount;
		}

		set
        {
			if (m_blurAmount != value)
			{
				m_blurAmount = value;
			}
		}
	}
}
