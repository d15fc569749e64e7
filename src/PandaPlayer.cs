using UnityEngine;

public class PandaPlayer : MonoBehaviour {

	private ElvoniaTools elvoniaTools;
	private Animator animator;
	private GameObject playerGO;

	private Vector3 startPos;
	private Quaternion startRot;
	private Vector3 bodyStartPos;
	
	public Transform explodeObject;	
	public CircleCollider2D myCollider;	
	private Transform lastTrigger;
	
	public AudioClip damageSound; 
	public AudioClip fallSound; 
	public AudioClip scoreSound; 	


	void Start () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		myCollider = GetComponent<CircleCollider2D>();
		animator = GetComponentInChildren<Animator>();
		if (animator){
			playerGO = animator.gameObject;
			bodyStartPos = playerGO.transform.localPosition;
		}
		startPos = transform.position;
	}



	/// <summary>
	/// Runs only while playing. The damage linecast is checked first, and the ground checks run
	/// only when it misses.
	/// </summary>
	void Update () {
		if (elvoniaTools.state != "playing") {
			return;
		}
		
		//TEST FOR HEAD BUMP
		Vector3 linetest = transform.position + new Vector3(0,-0.2f,0);
		// A horizontal line 1 unit long, 0.2 below the pivot, checked against the Damage layer.
		Vector3 linetest2 = linetest + new Vector3(1,0,0);
		Debug.DrawLine(linetest,linetest2,Color.white);
		bool everythingBad = Physics2D.Linecast(linetest,linetest2,1<<LayerMask.NameToLayer("Damage"));
		if (everythingBad){
			elvoniaTools.GameOver();
			elvoniaTools.PlaySound(damageSound);
			elvoniaTools.ShakeCamera(1.0f);
		} else {
		
			//TEST FOR GROUNDING
			//player to ground vertical line test - nose
			linetest = transform.position + new Vector3(-0.3f,0,0);
			linetest2 = linetest + new Vector3(0,-0.5f,0);
			Debug.DrawLine(linetest,linetest2,Color.white);
			RaycastHit2D test = Physics2D.Linecast(linetest,linetest2,1<<LayerMask.NameToLayer("Ground"));
			//if test hits the ground (test.transform will be null if there was no collision)
			if (test){
				Grounded();
				test.transform.gameObject.BroadcastMessage ("Activated",SendMessageOptions.DontRequireReceiver);
			} else {
				//player to ground vertical line test - hips
				linetest = transform.position + new Vector3(0,0,0);
				linetest2 = linetest + new Vector3(0,-0.5f,0);
				Debug.DrawLine(linetest,linetest2,Color.yellow);
				test = Physics2D.Linecast(linetest,linetest2,1<<LayerMask.NameToLayer("Ground"));
				//if test hits the ground (test.transform will be null if there was no collision)
				if (test){
					Grounded();
					test.transform.gameObject.BroadcastMessage ("Activated",SendMessageOptions.DontRequireReceiver);
				} else {
					Flying();
				}
			}
		}
		// Pins x to the spawn x on every frame, including frames when not playing, so the player
		// only moves vertically.
		transform.position = new Vector3(startPos.x,transform.position.y,transform.position.z);
	}
	
	void OnCollisionEnter2D (Collision2D collision) {
		if (collision.transform.tag == "Ground"){
			if (animator){
				animator.SetBool ("grounded",true);
			}

		} else if (collision.transform.tag == "Damage"){

			elvoniaTools.PlaySound(damageSound);
			elvoniaTools.ShakeCamera(1.0f);
			elvoniaTools.GameOver();

		} else if (collision.transform.tag == "Fall"){
			
			elvoniaTools.PlaySound(fallSound);
			elvoniaTools.GameOver();
			
		}
	}

	void OnTriggerEnter2D(Collider2D collision){
		// Ignores re-entry into the same trigger, so one Score object counts only once per pass.
		if (lastTrigger == collision.transform){
			return;
		}
		if (collision.transform.tag == "Score"){
		 	elvoniaTools.AddScore(1,scoreSound);
			lastTrigger = collision.transform;
		}
	}

	void Flying () {
		if (animator){
			animator.SetBool ("grounded",false);
		
		}
	}

	void Grounded() {
		if (animator){
			animator.SetBool ("grounded",true);
		}
		gameObject.BroadcastMessage("ReadyToJump",SendMessageOptions.DontRequireReceiver);
	}
	
	void ElvoniaReset(){
		lastTrigger = null;
		// Undoes the trigger mode that GameOver sets when there is no explodeObject, and brings
		// back the body that it moves off-screen when there is one.
		myCollider.isTrigger = false;
		if (playerGO) playerGO.transform.localPosition = bodyStartPos;
	}

	void GameOver(){
		if (explodeObject){
			// playerGO is only set when a child Animator exists. The visible body is moved far
			// off-screen rather than destroyed, so it can be brought back.
			Transform explodeGO = Instantiate(explodeObject,playerGO.transform.position,playerGO.transform.rotation) as Transform;
			explodeGO.parent = transform;
			playerGO.transform.position = new Vector3(-100000,0,0);
		} else {
			myCollider.isTrigger = true;
		}
	}
	
}
