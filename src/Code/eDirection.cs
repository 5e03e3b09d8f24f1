/*
 * Extension methods on eDirection. Reverse maps each compass direction to its opposite and any
 * other value to None. IsOpposite is true only for the north–south and east–west pairs, in either
 * order.
 */
using System;
using UnityEngine;

public static class eDirectionExtensions
{
	public static eDirection Reverse(this eDirection direction)
	{
		switch(direction)
		{
			case eDirection.North: return eDirection.South;
			case eDirection.East:  return eDirection.West;
			case eDirection.South: return eDirection.North;
			case eDirection.West:  return eDirection.East;
			default:               return eDirection.None;
		}
	}

	public static bool IsOpposite(this eDirection direction, eDirection other)
	{
		if( direction == eDirection.North && other == eDirection.South )
			return true;

		if( direction == eDirection.East && other == eDirection.West )
			return true;

		if( direction == eDirection.South && other == eDirection.North )
			return true;

		if( direction == eDirection.West && other == eDirection.East )
			return true;

		// IsOpposite(None, None) is false, whereas Reverse(None) == None would compare as true.
		return false;
	}
}
