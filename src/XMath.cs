/*
 * Returns count distinct random integers from min (inclusive) to max (exclusive), or count copies
 * of min when min equals max.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class XMath
{
    public static int[] RandomRange( int min, int max, int count )
    {
        List<int> result = new List<int>();
        if( min == max )
        {
            for ( int i = 0; i < count; i += 1 )
            {
                result.Add( min );
            }
        }
        else
        {
            System.Random r = new System.Random();
            for( int i = 0; i < count; i += 1 )
            {
                int v;
                do
                {
                    // System.Random.Next excludes max, so RandomRange(0, 3, 2) draws from 0, 1 and
                    // 2. Repeated values are redrawn by the loop.
                    v = r.Next( min, max );
                }
                while( result.IndexOf( v ) != -1 );
                
                result.Add( v );
            }
        }

        return result.ToArray();
    }
}
