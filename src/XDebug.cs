/*
 * Static wrappers over UnityEngine.Debug that do nothing outside debug builds. Log, LogError and
 * LogWarning also each need their own enable flag. After writing a message, each can pause the
 * editor through Debug.Break when its matching break flag is set. The draw overloads fill in white
 * and a one-second duration when those arguments are left out. The enabled property switches all
 * three enable flags at once but leaves the break flags alone, and XMain turns logging off this
 * way in Awake.
 */
using System;
using UnityEngine;

[AddComponentMenu("ProjectX/Utility/XDebug")]
public class XDebug
{
    /// <summary>
    /// When true, each Log call that writes a message also pauses the editor right after it.
    /// </summary>
    public static bool enableLogBreak = false;
    public static bool enableLogErrorBreak = false;
    public static bool enableLogWarningBreak = false;

    public static bool enableLog = true;

    public static bool enableLogError = true;

    public static bool enableLogWarning = true;

    /// <summary>
    /// Write-only, with no getter; read the individual flags instead.
    /// </summary>
    public static bool enabled
    {
        set
        {
            enableLogWarning = value;
            enableLogError = value;
            enableLog = value;
        }
    }

    public static void DrawLine( Vector3 start, Vector3 end, Color color, float duration )
    {
        // Debug.isDebugBuild is true in the editor and in development builds.
        if ( Debug.isDebugBuild )
        {
            Debug.DrawLine( start, end, color, duration );
        }
    }

    public static void DrawLine( Vector3 start, Vector3 end, Color color )
    {
        if ( Debug.isDebugBuild )
        {
            // Lines drawn by this overload stay visible for one second.
            Debug.DrawLine( start, end, color, 1.0f );
        }
    }

    public static void DrawLine( Vector3 start, Vector3 end )
    {
        if ( Debug.isDebugBuild )
        {
            Debug.DrawLine( start, end, Color.white, 1.0f );
        }
    }

    public static void DrawRay( Vector3 start, Vector3 dir, Color color, float duration )
    {
        if ( Debug.isDebugBuild )
        {
            Debug.DrawRay( start, dir, color, duration );
        }
    }

    public static void DrawRay( Vector3 start, Vector3 dir, Color color )
    {
        if ( Debug.isDebugBuild )
        {
            Debug.DrawRay( start, dir, color, 1.0f );
        }
    }

    public static void DrawRay( Vector3 start, Vector3 dir )
    {
        if ( Debug.isDebugBuild )
        {
            Debug.DrawRay( start, dir, Color.white, 1.0f );
        }
    }

    /// <summary>
    /// Pauses only in debug builds, and checks no flag.
    /// </summary>
    public static void Break()
    {
        if ( Debug.isDebugBuild )
        {
            Debug.Break();
        }
    }

    public static void Log( System.Object message )
    {
        // Both conditions must hold, so enableLog alone does nothing in a release build.
        if ( Debug.isDebugBuild && enableLog )
        {
            Debug.Log( message );
            if ( enableLogBreak )
            {
                Debug.Break();
            }
        }
    }

    public static void Log( System.Object message, UnityEngine.Object context )
    {
        if ( Debug.isDebugBuild && enableLog )
        {
            Debug.Log( message, context );
            if ( enableLogBreak )
            {
                Debug.Break();
            }
        }
    }

    public static void LogError( System.Object message )
    {
        if ( Debug.isDebugBuild && enableLogError )
        {
            Debug.LogError( message );
            if ( enableLogErrorBreak )
            {
                Debug.Break();
            }
        }
    }

    public static void LogError( System.Object message, UnityEngine.Object context )
    {
        if ( Debug.isDebugBuild && enableLogError )
        {
            Debug.LogError( message, context );
            if ( enableLogErrorBreak )
            {
                Debug.Break();
            }
        }
    }

    public static void LogWarning( System.Object message )
    {
        if ( Debug.isDebugBuild && enableLogWarning )
        {
            Debug.LogWarning( message );
            if ( enableLogWarningBreak )
            {
                Debug.Break();
            }
        }
    }

    public static void LogWarning( System.Object message, UnityEngine.Object context )
    {
        if ( Debug.isDebugBuild && enableLogWarning )
        {
            Debug.LogWarning( message, context );
            if ( enableLogWarningBreak )
            {
                Debug.Break();
            }
        }
    }
}
