/*
 * Drops an object from its start pose and awards one point the first time it falls below the
 * player's height. Once it falls past the mirror of its start height, it respawns at the start
 * with a fresh spin.
 */
using UnityEngine;

public class Recycle : MonoBehaviour
{
	public AudioClip scoreSound;
	private float resetY;
	private Vector3 startPos;
	private Quaternion startRot;
	private string state = "ready";
	private ElvoniaTools elvoniaTools;
	private GameObject player;

	void Start()
	{
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		player = GameObject.Find("Player");

		startPos = transform.position;
		startRot = transform.rotation;

		// A start height of 6 gives a respawn line at -6.
		resetY = -startPos.y;

		MoveToStart();
	}

	void Update()
	{
		//if it leaves the bottom, reset it
		if (transform.position.y < resetY) MoveToStart();

		if (state != "ready") return;

		if (transform.position.y < player.transform.position.y)
		{
			//don't do it again
			state = "done";
			elvoniaTools.AddScore(1f, scoreSound);
		}
	}

	void MoveToStart()
	{
		state = "ready";
		//move us back and reset
		transform.position = startPos;
		transform.rotation = startRot;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = new Vector3(0f, 0f, Random.Range(4f, 4f));

		//random rotation direction
		if (Random.Range(0f, 10f) < 5f) rigidbody.angularVelocity *= -1f;
	}
}
