/*
 * Gives each PitchLocation value a rectangle, read by reflection from the RectAttribute on its
 * enum field, and derives points, containment, centers and distances from that rectangle. Three
 * fixed arrays sort locations into strikes, balls and hit-by-pitch codes, and B8 and B9 sit in
 * both Balls and HitByPitches. FromPosition works back from a point to a location, and GetOpposite
 * swaps locations in mirrored pairs. Every geometric helper goes through GetRect, so each enum
 * member they are given must carry a RectAttribute.
 */
using UnityEngine;
using System;

namespace BRIDEREN
{
[AttributeUsage( System.AttributeTargets.Field )]
public class RectAttribute : System.Attribute
{
	public Rect Rect;

	public RectAttribute( float x, float y, float width, float height )
	{
		Rect = new Rect( x, y, width, height );
	}
}

public static class PitchLocationUtils
{
	public static readonly PitchLocation[] Strikes = new PitchLocation[]
	{
		PitchLocation.S0, PitchLocation.S1, PitchLocation.S2, PitchLocation.S3,  PitchLocation.S4,
		PitchLocation.S5, PitchLocation.S6, PitchLocation.S7, PitchLocation.S8
	};
	
	public static readonly PitchLocation[] Balls = new PitchLocation[]
	{
		PitchLocation.B0, PitchLocation.B1, PitchLocation.B2, PitchLocation.B3, PitchLocation.B4, PitchLocation.B5, PitchLocation.B6, PitchLocation.B7, PitchLocation.B8, PitchLocation.B9
	};

	public static readonly PitchLocation[] HitByPitches = new PitchLocation[]
	{
		PitchLocation.B8, PitchLocation.B9,
	};
	
	static RectAttribute GetAttribute( PitchLocation code )
	{
		// A member without a RectAttribute yields null here, so GetRect then throws
		// NullReferenceException on it.
		return System.Attribute.GetCustomAttribute( typeof(PitchLocation).GetField( code.ToString() ), typeof(RectAttribute) ) as RectAttribute;
	}
	
	public static Rect GetRect( this PitchLocation code )
	{
		return GetAttribute( code ).Rect;
	}

	public static Vector3 Random( this PitchLocation code, float tx, float ty )
	{
		Rect r = GetRect( code );
		// tx and ty are fractions across the rectangle: with xMin 0, xMax 2 and tx 0.25, x is 0.5.
		// Mathf.Lerp clamps t to 0..1, and the Vector2 result widens to a Vector3 with z 0.
		var x = Mathf.Lerp( r.xMin, r.xMax, tx );
		var y = Mathf.Lerp( r.yMin, r.yMax, ty );
		return new Vector2( x, y );
	}

    public static Vector2 RandomCorner( this PitchLocation code, int x, int y )
    {
        // A negative x keeps tx in the lower half, 0.1 to 0.5, a positive x keeps it in the upper
        // half, 0.5 to 0.9, and zero spans 0.1 to 0.9; only the sign matters. y picks ty the same
        // way.
        float tx;
        if ( x < 0 )
        {
            tx = UnityEngine.Random.Range( 0.1f, 0.5f );
        }
        else if ( x > 0 )
        {
            tx = UnityEngine.Random.Range( 0.5f, 0.9f );
        }
        else
        {
            tx = UnityEngine.Random.Range( 0.1f, 0.9f );
        }
        float ty;
        if ( y < 0 )
        {
            ty = UnityEngine.Random.Range( 0.1f, 0.5f );
        }
        else if ( y > 0 )
        {
            ty = UnityEngine.Random.Range( 0.5f, 0.9f );
        }
        else
        {
            ty = UnityEngine.Random.Range( 0.1f, 0.9f );
        }
        return Random( code, tx, ty );
    }

	public static Vector2 Random( this PitchLocation code )
	{
		if ( IsStrike( code ) )
		{
			// ストライクゾーンの場合は広げて許可する。
			return Random( code, UnityEngine.Random.Range( 0.0f, 1.0f ), UnityEngine.Random.Range( 0.0f, 1.0f ) );
		}
		else
		{
			// Other locations keep a 10% margin from each edge.
			return Random( code, UnityEngine.Random.Range( 0.1f, 0.9f ), UnityEngine.Random.Range( 0.1f, 0.9f ) );
		}
	}
	
	public static bool Contains( this PitchLocation code, Vector2 pos )
	{
		Rect r = GetRect( code );
		// Unity's Rect.Contains counts the xMin and yMin edges as inside and the xMax and yMax
		// edges as outside.
		return r.Contains( pos );
	}

	public static bool Contains( this PitchLocation code, float x, float y )
	{
		Rect r = GetRect( code );
		return r.Contains( new Vector2( x, y ) );
	}

	public static Vector3 Center( this PitchLocation code )
	{
		Rect r = GetRect( code );
		return new Vector3( r.center.x, r.center.y, 0 );
	}

	public static float Distance( this PitchLocation code, float x, float y )
	{
		Rect r = GetRect( code );
		return Vector2.Distance( r.center, new Vector2( x, y ) );
	}

	public static PitchLocation FromPosition( float x, float y )
	{
		// The first match in Enum.GetValues order wins, so where rectangles overlap the earlier
		// value is returned.
		foreach ( PitchLocation location in Enum.GetValues( typeof( PitchLocation ) ) )
		{
			if ( Contains( location, x, y ) )
			{
				return location;
			}
		}
		
		// 当たらない場合は掠める可能性があるかもしれないので近いやつ選ぶ
		PitchLocation near = PitchLocation.B0;
		// Starts from B0 at the largest float distance. The strict less-than keeps the earlier
		// value when two centers are equally far.
		float nearDist = float.MaxValue;
		foreach ( PitchLocation location in Enum.GetValues( typeof( PitchLocation ) ) )
		{
			if ( location.IsHitByPitch() )
			{
				// 死球座標はダメ
				continue;
			}

			var dist = Distance( location, x, y );
			if ( dist < nearDist )
			{
				nearDist = dist;
				near = location;
			}
		}
		return near;
	}

	public static bool IsStrike( this PitchLocation location )
	{
		return Array.IndexOf( Strikes, location ) >= 0;
	}

	public static bool IsBall( this PitchLocation location )
	{
		return Array.IndexOf( Balls, location ) >= 0;
	}
	
	public static bool IsHitByPitch( this PitchLocation location )
	{
		return Array.IndexOf( HitByPitches, location ) >= 0;
	}

	// ピンチヒッターの対になる座標を取得
	public static PitchLocation GetOpposite( this PitchLocation location )
	{
		// Each listed pair swaps both ways, e.g. S3 gives S5 and S5 gives S3; B1, B6, S1, S4, S7
		// and any other value come back unchanged.
		switch ( location )
		{
			case PitchLocation.B0: return PitchLocation.B2;
			case PitchLocation.B2: return PitchLocation.B0;
			case PitchLocation.B3: return PitchLocation.B4;
			case PitchLocation.B4: return PitchLocation.B3;
			case PitchLocation.B5: return PitchLocation.B7;
			case PitchLocation.B7: return PitchLocation.B5;
			case PitchLocation.B8: return PitchLocation.B9;
			case PitchLocation.B9: return PitchLocation.B8;
			case PitchLocation.S0: return PitchLocation.S2;
			case PitchLocation.S2: return PitchLocation.S0;
			case PitchLocation.S3: return PitchLocation.S5;
			case PitchLocation.S5: return PitchLocation.S3;
			case PitchLocation.S6: return PitchLocation.S8;
			case PitchLocation.S8: return PitchLocation.S6;
		}
		return location;
	}
}
}
