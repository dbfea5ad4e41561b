using UnityEngine;

namespace EZCameraShake {
	public class CameraUtilities {
	
		/// https://en.wikipedia.org/wiki/Smoothstep
		/// Changed from static-class Vector3 SmoothDampEuler found in http://answers.unity3d.com/questions/361275/cant-smoothdamp-eulerangles-it-flips-out-on-y-axis.html as a fix for wild spinning when passing over certain axis 
		/// See CameraShaker.cs for more information
		public static Vector3 SmoothDampEuler(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime) {
			
			Vector3 newPos;
			// Each axis is damped as an angle, so going from 359 to 1 degree takes the 2 degree
			// path. The velocity must persist between calls.
			newPos.x = Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime);
			newPos.y = Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime);
			newPos.z = Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime);
			
			return newPos;
		}

		/// <summary>
		/// Component-wise product, so (1,2,3) and (2,0,-1) give (2,0,-3).
		/// </summary>
		public static Vector3 MultiplyVectors(Vector3 v, Vector3 w) {
			v.x *= w.x;
			v.y *= w.y;
			v.z *= w.z;
			return v;
		}
		
	}
	
}
