/*
 * Serializable record pairing a long date-time value with a count.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayCountGraph
{
	public long _dateTime;
	public int count;
}
