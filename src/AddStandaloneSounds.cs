using UnityEngine;

[ExecuteInEditMode]
public class AddStandaloneSounds : MonoBehaviour {
    /// <summary>
    /// Holds clips only. Awake and Update do nothing.
    /// </summary>
    public AudioClip[] sounds;

    // Use this for initialization
    void Awake () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
