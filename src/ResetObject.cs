using UnityEngine;

/// <summary>
/// Remembers its Awake pose and restores it on ElvoniaReset.
/// </summary>
public class ResetObject : MonoBehaviour
{
	private Vector3 startPos;
	private Quaternion startRot;
	public int randomOffset = 0;

	void Awake()
	{
		startPos = transform.position;
		startRot = transform.rotation;
	}

	void ElvoniaReset()
	{
		transform.position = startPos;
		transform.rotation = startRot;
	}

	void ElvoniaOffset()
	{
		// The int overload of Random.Range excludes the maximum, so randomOffset 2 gives -2, -1, 0
		// or 1.
		transform.position += new Vector3(0f, Random.Range(-randomOffset, randomOffset), 0f);
	}
}
