/*
 * Serializable enum naming three fixed aspect ratio choices by value.
 */
using System;

namespace RenderHeads.Media.AVProMovieCapture
{
	[Serializable]
	public enum AspectRatioType
	{
		A16_10,
		A16_9,
		A4_3
	}
}
