using UnityEngine;

public class Share : MonoBehaviour {
	
	/// <summary>
	/// Images the share.
	/// </summary>
	/// <param name='subject'>
	/// Subject (optional)
	/// </param>
	/// <param name='mainText'>
	/// Main text (optional)
	/// </param>
	public static void ImageShare(string subject, string mainText){
		
	}
	
	
}
