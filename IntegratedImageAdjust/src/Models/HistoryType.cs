/*
 * Enums for undo and redo history: which history a step uses, how a change runs and which kind of
 * transform an operation covers.
 */
using System;
#nullable enable

namespace LorviZa.Models;

/// <summary>
/// Stored as UInt32 rather than the default int.
/// </summary>
public enum HistoryType : UInt32
{
    Undo = 0,
    Redo = 1
}

public enum ExecutionMode
{
    Action,
    Undo,
    Redo,
    Custom,
}

public enum TransformOperate
{
    None,
    Position,
    Rotation,
    Scale,
    StructureProp,
    PositionScale,
    Cylinder,
    FlatCircleSwitch,
    InnerOuterSwitch,
    StageProperty,
    PositionRotation,
}
