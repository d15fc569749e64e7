/*
 * Spins, bobs and pulses the object relative to the position and scale captured at Start, pausing
 * whenever no camera renders it.
 */
using UnityEngine;

public class Mover : MonoBehaviour 
{
	public Vector3 spinVector = new Vector3( 0, 0, 360f );
	public Vector3 moveRange = new Vector3( 0, 2f, 0 );
	public float moveSpeed = 1f;
	public float pulseSpeed;

	private Vector3 origPos;
	private Vector3 origScale;

	private bool isActive = true;

	void Start () 
	{
		origPos = transform.localPosition;
		origScale = transform.localScale;
	}
	
	
	void Update () 
	{
		if ( ! isActive ) 
			return;
		
		if ( spinVector != Vector3.zero )
			transform.Rotate( spinVector * Time.deltaTime );
		
		if ( moveSpeed != 0 )
			transform.localPosition = origPos + ( moveRange * Mathf.Sin( Time.time * moveSpeed ) );
		
		if ( pulseSpeed != 0 )
			transform.localScale = origScale * ( 1 + ( 0.15f * Mathf.Sin( Time.time * pulseSpeed ) ) );
	}
	
	
	void OnBecameVisible() 
	{
		isActive = true;
	}
	
	void OnBecameInvisible() 
	{
		isActive = false;
	}
}
