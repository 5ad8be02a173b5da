using UnityEngine;

/// <summary>
/// Extension methods on Transform and Vector3. The setters overwrite one axis and read the other
/// two back from the same space, world or local.
/// </summary>
public static class TransformExtension {
	/// <summary>
	/// Sets the info of the transform(local).
	/// </summary>
	/// <param name="transform">Transform.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="vecLocalPos">vec local position.</param>
	/// <param name="vecLocalSacle">vec local sacle.</param>
	/// <param name="vecLocalRotation">vec local rotation.</param>
	public static void _SetTransformInfo(this Transform transform,Transform parent,Vector3 vecLocalPos,Vector3 vecLocalSacle,Vector3 vecLocalRotation){
		// With a null parent the current parent is kept and only the local values below are
		// applied.
		if (parent != null) {
			transform.SetParent (parent);
		}
		// SetParent above keeps the world pose, so the local values are written after it to give
		// the final pose relative to the new parent.
		transform.localPosition = vecLocalPos;
		transform.localScale = vecLocalSacle;
		transform.localEulerAngles = vecLocalRotation;
	}

	/// <summary>
	/// Sets the info of the transform(local).
	/// </summary>
	/// <param name="transform">Transform.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="localPosRatio">local position ratio.</param>
	/// <param name="localScaleRatio">local scale ratio.</param>
	/// <param name="localRotationRatio">local rotation ratio.</param>
	public static void _SetTransformInfo(this Transform transform,Transform parent,float localPosRatio = 0,float localScaleRatio = 1,float localRotationRatio = 0){
		if (parent != null) {
			transform.SetParent (parent);
		}
		// One ratio fills every axis, e.g. localPosRatio 2 gives local position (2, 2, 2).
		transform.localPosition = Vector3.one * localPosRatio;
		transform.localScale = Vector3.one * localScaleRatio;
		transform.localEulerAngles = Vector3.one * localRotationRatio;
	}

	public static void _SetPositionX(this Transform transfrom,float positionX){
		transfrom.position = new Vector3 (positionX, transfrom.position.y, transfrom.position.z);
	}

	public static void _SetPositionY(this Transform transfrom,float positionY){
		transfrom.position = new Vector3 (transfrom.position.x, positionY, transfrom.position.z);
	}

	public static void _SetPositionZ(this Transform transfrom,float positionZ){
		transfrom.position = new Vector3 (transfrom.position.x, transfrom.position.y, positionZ);
	}

	public static void _SetLocalPositionX(this Transform transfrom,float localPositionX){
		transfrom.localPosition = new Vector3 (localPositionX, transfrom.localPosition.y, transfrom.localPosition.z);
	}

	public static void _SetLocalPositionY(this Transform transfrom,float localPositionY){
		transfrom.localPosition = new Vector3 (transfrom.localPosition.x, localPositionY, transfrom.localPosition.z);
	}

	public static void _SetLocalPositionZ(this Transform transfrom,float localPositionZ){
		transfrom.localPosition = new Vector3 (transfrom.localPosition.x, transfrom.localPosition.y, localPositionZ);
	}

	/// <summary>
	/// Only direct children are switched. Deeper descendants keep their own active flag.
	/// </summary>
	public static void _SwitchActiveAllChilds(this Transform transform, bool _Switch)
	{
		for (int i = 0; i < transform.childCount ; i++)
		{
			transform.GetChild(i).gameObject.SetActive(_Switch);
		}
	}

	public static void _DestoryAllChilds(this Transform transform)
	{
		// Destroy is deferred until the end of the frame, so childCount and the indices stay
		// stable while this loop runs.
		for (int i = 0; i < transform.childCount ; i++)
		{
			GameObject.Destroy(transform.GetChild(i).gameObject);
		}
	}
	/// <summary>
	/// Depth-first search that tests the transform itself before its children. Returns the first
	/// match in child order, or null if none.
	/// </summary>
	public static Transform _FindFirstChildWithName(this Transform transform, string childName)
	{
		if(transform.name == childName)
		{
			return transform;
		}
		Transform returnTrans = null;
		
		for (int i = 0; i < transform.childCount; i++)
		{
			returnTrans = _FindFirstChildWithName(transform.GetChild(i), childName);
			if (returnTrans != null) {
				break;
			}
		}
		
		return returnTrans;
	}

	/// <summary>
	/// Make Z zero.
	/// </summary>
	/// <returns>The not z.</returns>
	/// <param name="vector3">Vector3.</param>
	public static Vector3 _GetNewVector3WithXY(this Vector3 vector3){
		return new Vector3 (vector3.x,vector3.y, 0);
	}


	/// <summary>
	/// Make Y zero.
	/// </summary>
	/// <returns>The not y.</returns>
	/// <param name="vector3">Vector3.</param>
	public static Vector3 _GetNewVector3WithXZ(this Vector3 vector3){
		return new Vector3 (vector3.x,0, vector3.z);
	}


	/// <summary>
	/// Make X zero.
	/// </summary>
	/// <returns>The not x.</returns>
	/// <param name="vector3">Vector3.</param>
	public static Vector3 _GetNewVector3WithYZ(this Vector3 vector3){
		return new Vector3 (0,vector3.y, vector3.z);
	}



}
