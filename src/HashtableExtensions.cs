/*
 * Reads a Hashtable value by key and converts it to string, int, double or float, accepting only
 * boxed int, float, double or string values. A null table, null key, missing key or null value
 * gives an empty string or zero.
 */
using System.Collections;
using System;

public static class HashtableExtensions
{
	public static string getString( this Hashtable obj, string key )
	{
		// May need to be more clever to prevent exceptions.
		if ( obj != null && key != null && obj.ContainsKey( key ) && obj[key] != null )
		{
			// The type must match exactly, so a boxed long or short falls through to the default
			// result rather than being converted.
			Type typeOfValue = obj[key].GetType();
			if ( typeOfValue == typeof( int ) )
			{
				return ( (int)obj[key] ).ToString();
			} else if ( typeOfValue == typeof( float ) )
			{
				return ( (float)obj[key] ).ToString();
			} else if ( typeOfValue == typeof( double ) )
			{
				return ( (double)obj[key] ).ToString();
			} else if ( typeOfValue == typeof( string ) )
			{
				return (string)obj[key];
			} else {
				// Values of any other type, such as a bool or a nested Hashtable, read as an empty
				// string.
				return string.Empty;
			}
		} else {
			return string.Empty;
		}
	}
	
	public static int getInt( this Hashtable obj, string key )
	{
		// May need to be more clever to prevent exceptions.
		if ( obj != null && key != null && obj.ContainsKey( key ) && obj[key] != null )
		{
			Type typeOfValue = obj[key].GetType();
			if ( typeOfValue == typeof( int ) )
			{
				return (int)obj[key];
			} else if ( typeOfValue == typeof( float ) )
			{
				// A boxed value can only be unboxed to its exact type, so it is unboxed as float
				// first and then cast, which truncates toward zero: 3.9 gives 3 and -3.9 gives -3.
				return (int)(((float)obj[key]));
			} else if ( typeOfValue == typeof( double ) )
			{
				return (int)(((double)obj[key]));
			} else if ( typeOfValue == typeof( string ) )
			{
				// Text such as "3.5" or "abc" makes int.Parse throw instead of returning 0.
				return int.Parse( (string)obj[key] );
			} else {
				return 0;
			}
		} else {
			return 0;
		}
	}
	
	public static double getDouble( this Hashtable obj, string key )
	{
		// May need to be more clever to prevent exceptions.
		if ( obj != null && key != null && obj.ContainsKey( key ) && obj[key] != null )
		{
			Type typeOfValue = obj[key].GetType();
			if ( typeOfValue == typeof( int ) )
			{
				return (int)obj[key];
			} else if ( typeOfValue == typeof( float ) )
			{
				return (float)obj[key];
			} else if ( typeOfValue == typeof( double ) )
			{
				return (double)obj[key];
			} else if ( typeOfValue == typeof( string ) )
			{
				return double.Parse( (string)obj[key] );
			} else {
				return 0.0;
			}
		} else {
			return 0.0;
		}
	}
	
	public static float getFloat( this Hashtable obj, string key )
	{
		// May need to be more clever to prevent exceptions.
		if ( obj != null && key != null && obj.ContainsKey( key ) && obj[key] != null )
		{
			Type typeOfValue = obj[key].GetType();
			if ( typeOfValue == typeof( int ) )
			{
				return (int)obj[key];
			} else if ( typeOfValue == typeof( float ) )
			{
				return (float)obj[key];
			} else if ( typeOfValue == typeof( double ) )
			{
				// Narrowing to float can lose precision on large or very precise doubles.
				return (float)(((double)obj[key]));
			} else if ( typeOfValue == typeof( string ) )
			{
				return float.Parse( (string)obj[key] );
			} else {
				return 0.0f;
			}
		} else {
			return 0.0f;
		}
	}
}
