/*
 * Event data for a window resize, carrying the new and previous screen sizes in pixels as
 * DalraDor's resize check recorded them.
 */
using System;
using DalraDor.Script;
using UnityEngine;

namespace DalraDor
{
	public class ResolutionEventArgs : EventArgs
	{
		public Vector2Int newScreenSize { get; private set; }

		public Vector2Int oldScreenSize { get; private set; }

		public ResolutionEventArgs(Vector2Int newSize, Vector2Int oldSize)
		{
			this.newScreenSize = newSize;
			this.oldScreenSize = oldSize;
		}
	}
}
