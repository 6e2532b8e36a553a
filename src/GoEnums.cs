/*
 * Option enums for the tween code: rules for duplicate properties, log level, look-at target, loop
 * style, shake channels, smoothing, spline kind, tween state and update timing, plus an interface
 * that exposes a property name.
 */
using System;

public enum GoDuplicatePropertyRuleType
{
    None = 0,
    RemoveRunningProperty = 1,
    DontAddCurrentProperty = 2
}

public enum GoLogLevel
{
    None = 0,
    Info = 1,
    Warn = 2,
    Error = 3
}

public enum GoLookAtType
{
    None = 0,
    NextPathNode = 1,
    TargetTransform = 2
}

public enum GoLoopType
{
    RestartFromBeginning = 0,
    PingPong = 1
}

/// <summary>
/// A flag set with no zero member, so values combine with OR: Position | Eulers is 5.
/// </summary>
[Flags]
public enum GoShakeType
{
    Position = 1,
    Scale = 2,
    Eulers = 4
}

public enum GoSmoothingType
{
    Lerp = 0,
    Slerp = 1
}

public enum GoSplineType
{
    StraightLine = 0,
    QuadraticBezier = 1,
    CubicBezier = 2,
    CatmullRom = 3
}

public enum GoTweenState
{
    Running = 0,
    Paused = 1,
    Complete = 2,
    Destroyed = 3
}

public enum GoUpdateType
{
    Update = 0,
    LateUpdate = 1,
    FixedUpdate = 2,
    TimeScaleIndependentUpdate = 3
}

public interface IGenericProperty
{
    string propertyName { get; }
}
