using UnityEngine;
using EduUtils.Visual;
using EduUtils.Events;

/// <summary>
/// Runs in edit mode too, so the highlight clone is built and destroyed while editing the scene,
/// not only in play.
/// </summary>
[ExecuteInEditMode]
public class SelectableGameObject : MonoBehaviour {

	public Color selectionHighlightColor = new Color((10.0f / 255.0f), (120.0f / 255.0f), (29.0f / 255.0f));
	public float selectionScaleSize = 1.1f;
	public bool Selectable = true;

	public bool selected;
	public GameObject target;

	//Variables used to store values, and not to trigger unnecessary updates
	private GameObject oldTarget;
	private bool oldSelectedValue;

	private GameObject selectionGameObject;
	/// <summary>
	/// Nothing shown ever sets this to false, so Update always proceeds past this check.
	/// </summary>
	private bool canUpdate = true;
	private bool shouldShowWarning = true;

	private void Awake(){
		//if we have a target specified, and is a object with Sequence, use it.
		//if not, use the root object
		//and add a handle to the current child changed

		ObjectSequence attachedSequence = gameObject.GetComponent<ObjectSequence> ();
		// With an ObjectSequence attached, its current child is the target and follows child
		// changes; otherwise an unset target falls back to this object.
		if (attachedSequence == null) {
			if(target == null){
				this.target = gameObject;
			}
		}
		else{
			target = attachedSequence.CurrentChild;
			attachedSequence.CurrentChildChanged += attachedSequence_CurrentChildChanged;
		}
	}

	void attachedSequence_CurrentChildChanged(ObjectSequence sequence, uint index)
	{
		target = sequence.gameObject;
	}

	private void showTargetRendererWarning(){
		if (shouldShowWarning) {
			Debug.LogWarning("Target does not have a sprite renderer!");
			shouldShowWarning = false;
		}
	}

	void Update () {

		if (canUpdate == false)
			return;

		bool hasChanged = false;

	

		//if target has changed, set and destroy highlight sprite
		if (oldTarget != target) {
			oldTarget = target;
			// Re-arms the missing-renderer warning so each new target can log it once.
			shouldShowWarning = true;
			doDestroy (selectionGameObject);
			// Forces the highlight to be rebuilt for the new target even when the selected value
			// is unchanged.
			hasChanged = true;
		}

		//can't work if there is no target
		if (target == null)
			return;

		//check if the target renderer is ok, if not don't let him click.
		if (target.GetComponent<SpriteRenderer>() == null) {
			showTargetRendererWarning();
			return;
		}

		//If we're not allowed to selecte him, set values to 
		//not selected so we can start updating the sprites.
		if (Selectable == false) {
			// Clearing selected here lets the normal change check below remove any existing
			// highlight.
			selected = false;
		}

		//if we have changed the selected value of the highlight sprite instatiate a 
		//scaled copy of the target, with a highlight color

		if ((selected != oldSelectedValue) || hasChanged) {			
			oldSelectedValue = selected;
			if (selected) {
				if (selectionGameObject != null) {
					doDestroy (selectionGameObject);
				}
				// Create a clone which will become a copy of the target object.
				selectionGameObject = GameObject.Instantiate (target, target.transform.position, target.transform.rotation);
				selectionGameObject.name = "SelectionGameObject";
				//Remove its "SelectableGameObject.
				doDestroy (selectionGameObject.GetComponent<SelectableGameObject>());
				//Give it the highlight color
				SpriteRenderer otherRenderer = selectionGameObject.GetComponent<SpriteRenderer>();
				SpriteRenderer selfRenderer = target.GetComponent<SpriteRenderer>();
				otherRenderer.sortingLayerID = selfRenderer.sortingLayerID;

				// One step below the target in the same sorting layer, so the enlarged tinted
				// clone shows only as a rim behind the sprite.
				otherRenderer.sortingOrder = selfRenderer.sortingOrder - 1;
			
				_2dxFX_Color pinkness = selectionGameObject.AddComponent<_2dxFX_Color>();

				pinkness._Color = selectionHighlightColor;
				selectionGameObject.GetComponent<_2dxFX_Color>().CallUpdate();
			
				// Set its scale to the selection scale size.
				selectionGameObject.transform.localScale = new Vector3(selectionScaleSize, selectionScaleSize, selectionScaleSize);
				//Add the clone as a son of the target, so it moves every time the target moves.
				selectionGameObject.transform.parent = target.transform;

			} else {
				doDestroy (selectionGameObject);
			}
		}
	}

	void doDestroy(Object toDestroy){
		if (toDestroy == null)
			return;

		// Destroy is deferred and does not work outside play mode, so the editor needs
		// DestroyImmediate.
		if (Application.isEditor) {

			DestroyImmediate (toDestroy);
		} else {
			Destroy (toDestroy);
		}
	}


}
