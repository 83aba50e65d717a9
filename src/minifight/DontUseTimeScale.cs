/*
 * At Start, sets dontusetimescale on the first SkeletonGraphic found on this object or its
 * children.
 */
using UnityEngine;

namespace minifight
{
	public class DontUseTimeScale : MonoBehaviour 
	{
		void Start () 
		{
			GetComponentInChildren<SkeletonGraphic> ().dontusetimescale = true;
		}
	}
}
