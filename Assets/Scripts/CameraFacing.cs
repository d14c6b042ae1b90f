/*
 * Turns the object every frame so it faces the main camera, with its up direction taken from the
 * chosen axis in the camera's rotated frame.
 */
using UnityEngine;

public class CameraFacing : MonoBehaviour
{
	private Camera referenceCamera;

	public bool reverseFace = false;

	public enum Axis
	{
		up,
		down,
		left,
		right,
		forward,
		back
	};

	public Axis axis = Axis.up; // axis to track

	// get axis vector based on enum
	public Vector3 GetAxis (Axis refAxis)
	{
			switch (refAxis) {
			case Axis.down:
					return Vector3.down;

			case Axis.forward:
					return Vector3.forward;

			case Axis.back:
					return Vector3.back;

			case Axis.left:
					return Vector3.left;

			case Axis.right:
					return Vector3.right;
			}

			// default is Vector3.up
			return Vector3.up;
	}

	// Use this for initialization
	void Awake ()
	{
		if (!referenceCamera) {
			referenceCamera = Camera.main;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// The target lies one unit along the camera's back vector, so LookAt points the object's
		// forward against the camera's view; reverseFace aligns it with the view instead.
		Vector3 targetPos = transform.position + referenceCamera.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back);
		Vector3 targetOrientation = referenceCamera.transform.rotation * GetAxis (axis);

		transform.LookAt (targetPos, targetOrientation);
	}
}
