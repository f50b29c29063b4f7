using UnityEngine;

namespace Unicorn.Maths
{
	/// <summary>
	/// Moves Current toward Target without overshoot, using the same polynomial approximation of
	/// exp(-x) as Unity's SmoothDamp.
	/// </summary>
	public class CriticallyDampedSpringFloat
	{
		/// <summary>
		/// These coefficients approximate exp(-x) as 1/(1 + x + 0.48x² + 0.235x³); changing them
		/// changes the damping.
		/// </summary>
		private const float kQuadraticCoef = 0.48f;
		private const float kCubicCoef = 0.235f;
		private float mValFrom;
		private float mValTo;

		public CriticallyDampedSpringFloat()
		{
			// Same time units as the frameTime passed to Update; 100 suits milliseconds.
			SmoothTime = 100.0f;
		}

		public float SmoothTime { get; set; }
		public float Current { get; set; }
		public float SpringVelocity { get; set; }

		public float Target
		{
			get { return mValTo; }
			set
			{
				mValFrom = Current;
				mValTo = value;
			}
		}

		public void Update(float frameTime)
		{
			float invDelta, change;

			//Smoothing taken from Unity 5.3.2f3: SmoothDamp(). Multiplication is faster than division, so two divisions can be just replaced by one.
			//Determine various values and constants
			float angularFrequency = 2.0f / SmoothTime;
			float frac = angularFrequency * frameTime;
			// Example: frac = 1 gives 1/(1 + 1 + 0.48 + 0.235) ≈ 0.368, close to exp(-1).
			float divCriticallyDamped = 1.0f / (1.0f + frac + kQuadraticCoef * frac * frac + kCubicCoef * frac * frac * frac);

			invDelta = Current - mValTo; // calculate diff
			change = (SpringVelocity + invDelta * angularFrequency) * frameTime; // the velocity of spring may be changed by updating the elapsed time of a frame
			SpringVelocity = (SpringVelocity - change * angularFrequency) * divCriticallyDamped; // Also, A decay of the velocity of spring is given on each update.
			Current = mValTo + (invDelta + change) * divCriticallyDamped; // now the value may be changed and the Springified value is calculated.
		}
	}
}
