// Stand-in for the GoKit tween library: ease types and the easing equations (namespace GoEase), written from the game's callers.
using System;

public enum GoEaseType
{
	Linear,
	SineIn, SineOut, SineInOut,
	QuadIn, QuadOut, QuadInOut,
	CubicIn, CubicOut, CubicInOut,
	BackIn, BackOut, BackInOut
}

namespace GoEase
{
	public static class Equations
	{
		const float back = 1.70158f, back2 = back * 1.525f;

		/// <summary>Maps linear progress t (0..1) to eased progress; the Back eases overshoot.</summary>
		public static float Ease(GoEaseType type, float t)
		{
			float u = t - 1, w = 2 * t - 2;
			switch (type)
			{
				case GoEaseType.SineIn: return 1 - MathF.Cos(t * MathF.PI / 2);
				case GoEaseType.SineOut: return MathF.Sin(t * MathF.PI / 2);
				case GoEaseType.SineInOut: return (1 - MathF.Cos(t * MathF.PI)) / 2;
				case GoEaseType.QuadIn: return t * t;
				case GoEaseType.QuadOut: return t * (2 - t);
				case GoEaseType.QuadInOut: return t < 0.5f ? 2 * t * t : 1 - w * w / 2;
				case GoEaseType.CubicIn: return t * t * t;
				case GoEaseType.CubicOut: return u * u * u + 1;
				case GoEaseType.CubicInOut: return t < 0.5f ? 4 * t * t * t : (w * w * w + 2) / 2;
				case GoEaseType.BackIn: return t * t * ((back + 1) * t - back);
				case GoEaseType.BackOut: return u * u * ((back + 1) * u + back) + 1;
				case GoEaseType.BackInOut:
					return t < 0.5f ? 2 * t * t * ((back2 + 1) * 2 * t - back2) : (w * w * ((back2 + 1) * w + back2) + 2) / 2;
				default: return t;
			}
		}
	}
}
