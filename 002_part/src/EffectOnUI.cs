using UnityEngine;

[ExecuteInEditMode]
public class EffectOnUI : MonoBehaviour {
    public int renderQueue = 4000;
	private bool runOnlyOnce = true;
	// Use this for initialization
	void Start () {
		Update ();
	}


	// Update is called once per frame
	void Update () {
		// Applies only once, and on the shared material, so every renderer using it gets this
		// queue.
		if (runOnlyOnce && GetComponent<Renderer> () != null && GetComponent<Renderer> ().sharedMaterial != null) {
						GetComponent<Renderer> ().sharedMaterial.renderQueue = renderQueue;
						runOnlyOnce = false;
				}

	}
}
