/*
 * Sets a particle system's start colour so that each particle gets a random colour between two
 * given colours.
 */
using UnityEngine;

public class ExplosionColours : MonoBehaviour {
	[SerializeField]
	private ParticleSystem particles;

	private ParticleSystem.MinMaxGradient gradient;

	public void SetColors(Color color1, Color color2) {
		var main = particles.main;
		gradient = new ParticleSystem.MinMaxGradient(color1, color2);
		main.startColor = gradient;
	}
}
