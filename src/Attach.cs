/*
 * Lets an object be picked up and carried. A Collected message in the "ready" state makes it
 * kinematic and a trigger, shows a message, plays a sound, optionally spawns collectObject, and
 * parents it under the collector's matching descendant. ThrowAttached drops it under its original
 * parent with physics restored and blocks pickup for one second. ElvoniaReset also restores
 * position and rotation.
 */
using UnityEngine;

public class Attach : MonoBehaviour {
	
	
	public string objectID = string.Empty;
	public float delayBeforeActive = 0;
	public string attachToObjectNamed = string.Empty;
	public Vector3 offset = Vector3.zero;
	public Vector3 scale = Vector3.one;
	public float angle = 0;
	private ElvoniaTools elvoniaTools;

	public AudioClip collectSound;
	public Transform collectObject;
	
	private Vector3 startPos;
	private Quaternion startRot;
	private Transform startParent;
	private Rigidbody2D myRigidbody;
	private Vector3 origScale;
	
	
	private PolygonCollider2D myCollider;
	private string state = "ready";
	
	void Awake () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		startPos = transform.position;
		startRot = transform.rotation;
		startParent = transform.parent;
		// The object is renamed to objectID, so anything that finds it by name must use that ID.
		transform.name = objectID;
		origScale = transform.localScale;
		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
		myCollider = GetComponent<PolygonCollider2D>();
		// A nonzero delay keeps the object unpickable until GetReady runs.
		if (delayBeforeActive != 0){
			state = "wait";
			Invoke("GetReady",delayBeforeActive);
		}
	}
	
	void GetReady(){
		CancelInvoke("GetReady");
		state = "ready";
	}
	
	void ElvoniaReset() {
		transform.parent = startParent;
		transform.position = startPos;
		transform.rotation = startRot;
		transform.localScale = origScale;
		myRigidbody.isKinematic = false;
		myCollider.isTrigger = false;
		state = "ready";
	}

	public void ThrowAttached () {
		transform.parent = startParent;
		transform.localScale = origScale;
		myRigidbody.isKinematic = false;
		myCollider.isTrigger = false;
		state = "wait";
		//delayed reattach
		Invoke("GetReady",1.0f);
	}


	void Collected(GameObject collectedGO){
		if (state != "ready"){
			return;
		}
		state = "collected";
		myRigidbody.isKinematic = true;
		myCollider.isTrigger = true;
		// Underscores show as spaces, e.g. "red_hat" becomes "The red hat".
		elvoniaTools.ShowMessage("The " + objectID.Replace("_"," "), collectedGO.transform.position);
		elvoniaTools.PlaySound(collectSound);
		
		if (collectObject){
			Transform newCollectObject = Instantiate(collectObject,transform.position,transform.rotation) as Transform;
		}
		
		
		// If no descendant matches, the object stays kinematic and "collected" but is not
		// reparented.
		Transform collectorTop = FindChildNamed(collectedGO.transform,attachToObjectNamed);
		if (collectorTop){
			transform.parent = collectorTop;
			transform.localPosition = offset;
			transform.localScale = scale;
			transform.localEulerAngles = new Vector3(0,0,angle);
		}
	}
	
	/// <summary>
	/// Searches depth first: each child is checked, then its whole subtree, before the next
	/// sibling. It returns the first match or null.
	/// </summary>
	Transform FindChildNamed(Transform parent, string childName){
		Transform newTrans = null;
		
		foreach(Transform child in parent){
			if (child.name == childName){
				newTrans = child;
			} else {
				//goes and looks for a child of the child
				newTrans = FindChildNamed(child,childName);
			}
			//quit looking if the child is found
			if (newTrans != null){
				break;
			}
		}
		return newTrans;
	}
	
	public void RemoveCollectObject () {
		collectObject = null;
	}

}
