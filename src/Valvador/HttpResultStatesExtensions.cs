/*
 * Adds an IsOK extension that reports whether a result state equals HttpResultStates.OK.
 */
using UnityEngine;

namespace Valvador
{
	public static class HttpResultStatesExtensions
	{
		public static bool IsOK(this HttpResultStates state)
		{
			return state == HttpResultStates.OK;
		}
	}
}
