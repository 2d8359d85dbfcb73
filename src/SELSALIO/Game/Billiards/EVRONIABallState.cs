/*
 * Holds one billiard ball's movement over a segment, from a start point (x0, y0) at timeStart to
 * an end point (x1, y1) at timeEnd, along with its State. Under a constant deceleration,
 * calcVelocity and calcVelocityWhenStop work out the start and end speeds from the segment's time
 * span. calcTime works the other way, deriving timeEnd from v0 and the distance.
 */
using UnityEngine;

namespace SELSALIO.Game.Billiards
{
	public class EVRONIABallState : UnityEngine.Object
	{
		public enum State
		{
			None,
			InMotion,
			BallCollision,
			BoardCollision,
			Attenuation,
			Pocket,
			StandBy
		}

		/// <summary>
		/// Constant deceleration, in distance units per second squared; the literal -30 in calcTime
		/// is twice this value.
		/// </summary>
		public const float acceleration = -15f;
		public int m_id = 0;
		public float accelerationWhenStop = acceleration;

		private float _x0;
		/// <summary>
		/// Setting a start coordinate also resets the matching previous coordinate (xPrev, yPrev)
		/// to the same value.
		/// </summary>
		public float x0
		{
			set
			{
				_x0 = value;
				xPrev = value;
			}
			get { return _x0; }
		}
		private float _y0;
		public float y0
		{
			set
			{
				_y0 = value;
				yPrev = value;
			}
			get { return _y0; }
		}

		public float x1;
		public float y1;
		public float xPrev;
		public float yPrev;
		public float v0;
		public float v;
		public float distance;
		public int pocket;
		public State state;

		public float timeStart;
		public float timeEnd;

		public EVRONIABallState(int id)
			: base()
		{
			m_id = id;

			v0 = 0;
			v = 0;
			distance = 0.00001f;
			state = State.None;
		}

		/// <summary>
		/// Solves d = v0*dT + a*dT²/2 for v0, then gets v = v0 + a*dT; for example, d=10 and dT=0.5
		/// give v0 = 20 + 3.75 = 23.75 and v = 16.25. Nothing changes unless timeEnd is after
		/// timeStart.
		/// </summary>
		public void calcVelocity()
		{
			if( timeEnd > timeStart )
			{
				float dX = x1 - x0;
				float dY = y1 - y0;
				distance = Mathf.Sqrt( dX * dX + dY * dY );
				// Distance is kept above zero, and a zero-length segment then has v0 forced to 0
				// below.
				if( distance == 0 )
					distance = 0.00001f;

				float dT = timeEnd - timeStart;
				v0 = distance / dT - acceleration * dT / 2;
				if( ( dX == 0 ) && ( dY == 0 ) )
					v0 = 0;
				v = acceleration * dT + v0;
			}
		}

		/// <summary>
		/// Sets the end speed v to 0, then starts from the constant deceleration and refines
		/// accelerationWhenStop and v0 in two alternating passes; for example, d=1 and dT=1 give v0
		/// = 8.5, then 5.25, then 3.625, each pass halving the gap to 2d/dT.
		/// </summary>
		public void calcVelocityWhenStop()
		{
			if( timeEnd > timeStart )
			{
				float dX = x1 - x0;
				float dY = y1 - y0;

				distance = Mathf.Sqrt( dX * dX + dY * dY );
				if( distance == 0 )
					distance = 0.00001f;

				float dT = timeEnd - timeStart;
				v = 0;

				v0 = distance / dT - acceleration * dT / 2;
				accelerationWhenStop = ( v - v0 ) / dT;

				v0 = distance / dT - accelerationWhenStop * dT / 2;
				accelerationWhenStop = ( v - v0 ) / dT;

				v0 = distance / dT - accelerationWhenStop * dT / 2;

				if( ( dX == 0 ) && ( dY == 0 ) )
					v0 = 0;
			}
		}

		public void calcTime()
		{
			float dX = x1 - x0;
			float dY = y1 - y0;
			distance = Mathf.Sqrt( dX * dX + dY * dY );
			if( distance == 0 )
				distance = 0.00001f;
			// A speed at or below 0.2 is replaced with 1, so the time below stays finite.
			if( v0 <= 0.2f )
				v0 = 1;

			float dT = distance / v0;
			// When the ball reaches the end point before stopping, this takes the earlier root of
			// d = v0*t - 15t²/2; for example, v0=20 and d=10 give (-20+10)/-15 ≈ 0.67 s. Otherwise
			// the time stays at distance/v0.
			if( ( v0 * v0 + ( -30 * distance ) ) > 0 )
			{
				dT = ( -v0 + Mathf.Sqrt( v0 * v0 + ( -30 * distance ) ) ) / acceleration;
			}
			// No segment lasts longer than one second.
			if( dT > 1 )
				dT = 1;
			timeEnd = timeStart + dT;
		}

		public bool isMotion()
		{
			return ( state == State.InMotion );
		}
		public bool isBallCollision()
		{
			return ( state == State.BallCollision );
		}
		public bool isBoardCollision()
		{
			return ( state == State.BoardCollision );
		}
		public bool isAttenuation()
		{
			return ( state == State.Attenuation );
		}
		public bool isPocket()
		{
			return ( state == State.Pocket );
		}
		public bool isStandBy()
		{
			return ( state == State.StandBy );
		}
		public bool isNone()
		{
			return ( state == State.None );
		}
	}
}
