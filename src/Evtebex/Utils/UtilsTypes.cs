/*
 * Utility types: a key pairing a Type with a number, an interface with one Awake method, and bit
 * flags for tile neighbors.
 */
using System;

namespace Evtebex.Utils
{
    public struct EnumCacheKey
    {
        public Type Type;
        public int Number;
    }

    public interface IAwakable
    {
        void Awake();
    }

    /// <summary>
    /// Each neighbor has its own bit, so sets combine with OR: Top | Left is 5.
    /// </summary>
    [Flags]
    public enum TileNeighbors
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        TopLeft = 16,
        TopRight = 32,
        BottomLeft = 64,
        BottomRight = 128
    }
}
