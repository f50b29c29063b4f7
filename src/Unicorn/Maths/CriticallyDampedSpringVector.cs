using UnityEngine;

namespace Unicorn.Maths
{
	/// <summary>
	/// Vector3 version of CriticallyDampedSpringFloat, with the same constants and update rule
	/// applied to each axis.
	/// </summary>
	public class CriticallyDampedSpringVector
	{
		private const float kQuadraticCoef = 0.48f;
		private const float kCubicCoef = 0.235f;
		private Vector3 mValFrom = Vector3.zero;
		private Vector3 mValTo = Vector3.zero;

		public CriticallyDampedSpringVector()
		{
			// Same time units as the frameTime passed to Update; 100 suits milliseconds.
			SmoothTime = 100.0f;
		}

		public float SmoothTime { get; set; }
		public Vector3 Current { get; set; }
		public Vector3 SpringVelocity { get; set; }

		public Vector3 Target
		{
			get { return mValTo; }
			set
			{
				// Captures the current position as the start, so retargeting mid-motion keeps the
				// motion continuous.
				mValFrom = Current;
				mValTo = value;
			}
		}

		public void Update(float frameTime)
		{
			Vector3 invDelta, change;

			//Smoothing taken from Unity 5.3.2f3: SmoothDamp(). Multiplication is faster than division, so two divisions can be just replaced by one.
			//Determine various values and constants
			float angularFrequency = 2.0f / SmoothTime;
			float frac = angularFrequency * frameTime;
			// Example: frac = 1 gives ≈ 0.368. The value is shared across all three axes.
			float divCriticallyDamped = 1.0f / (1.0f + frac + kQuadraticCoef * frac * frac + kCubicCoef * frac * frac * frac);

			invDelta = Current - mValTo; // calculate diff
			change = (SpringVelocity + invDelta * angularFrequency) * frameTime; // the velocity of spring may be changed by updating the elapsed time of a frame
			SpringVelocity = (SpringVelocity - change * angularFrequency) * divCriticallyDamped; // Also, A decay of the velocity of spring is given on each update.
			Current = mValTo + (invDelta + change) * divCriticallyDamped; // now the value may be changed and the Springified value is calculated.
		}
	}
}
