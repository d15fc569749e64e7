/*
 * Forces this object's rotation to angleZ about Z every frame.
 */
using UnityEngine;

public class LockAngle : MonoBehaviour 
{
	public float angleZ = 35f;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
		transform.eulerAngles = new Vector3( 0f, 0f, angleZ );
	}
}
