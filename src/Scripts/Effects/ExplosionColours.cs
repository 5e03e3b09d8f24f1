using UnityEngine;

public class ExplosionColours : MonoBehaviour {
	[SerializeField]
	private ParticleSystem particles;

	private ParticleSystem.MinMaxGradient gradient;

	public void SetColors(Color color1, Color color2) {
		var main = particles.main;
		gradient.colorMin = color1;
		gradient.colorMax = color2;
		main.startColor = gradient;
	}
}
