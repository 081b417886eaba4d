using UnityEngine;

public class _vellevan_SceneParticleScale : MonoBehaviour {


    public ParticleSystem particulaOriginal;
    public float scaleParticle;

	// Use this for initialization
	void Start () {
	   // Scales this object's particle start speed once at start; for example, 2 doubles it.
	   GetComponent<ParticleSystem>().startSpeed *=  scaleParticle;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
