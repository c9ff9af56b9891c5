/*
 * Follows a target from behind and above, smoothing only the yaw and the height and keeping the
 * horizontal distance fixed.
 */
using UnityEngine;
[AddComponentMenu("Camera/3RDPerson Camera")]
public class PlayerCamera : MonoBehaviour 
{
	public Transform target;
	public float distance = 15.0f;
	public float height = 5;
	public float heightDamping = 3;
	public float rotationDamping= 3;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(target)
		{
			float wantedRotationAngle = target.eulerAngles.y;
			float wantedHeight = target.position.y + height;
			
			float currentRotationAngle = transform.eulerAngles.y;
			float currentHeight = transform.position.y;
			
			// Each frame closes a `damping * deltaTime` share of the remaining gap. For example, a
			// damping of 3 at 0.02 s moves 6% of the way.
			currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping*Time.deltaTime);
			
			currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping*Time.deltaTime);
			
			Quaternion currentRotation = Quaternion.Euler(0,currentRotationAngle,0);
			
			Vector3 pos = target.position;
			// Puts the camera `distance` units behind the target along the smoothed yaw, then
			// overrides y with the smoothed height.
			pos -= currentRotation*Vector3.forward*distance;
			pos.y = currentHeight;
			transform.position = pos;
			transform.LookAt(target);
		}
	}
}
